using ESBasic;
using ESFramework;

namespace ESPlus.Application.Group
{
    /// <summary>
    /// 客户端的组操作
    /// </summary>
    public interface IGroupOutter
    {
        event CbGeneric<string> GroupmateConnected;
        event CbGeneric<string> GroupmateOffline;

        /// <summary>
        /// Raised with the sender, the group, the info type and the info.
        /// </summary>
        event CbGeneric<string, string, int, byte[]> BroadcastReceived;

        Groupmates GetGroupMembers(string groupID);
        void Broadcast(string groupID, int infoType, byte[] info, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy);
    }
}
