using System.Collections.Generic;
using ESFramework;

namespace ESPlus.Application.Group
{
    public class GroupContract
    {
        public GroupContract()
        {
        }

        public GroupContract(string groupID)
        {
            this.GroupID = groupID;
        }

        public string GroupID { get; set; }
    }

    /// <summary>
    /// The members of a group.
    /// </summary>
    public class Groupmates
    {
        public List<string> Members { get; set; }
    }

    public class GroupmatesContract : Groupmates
    {
        public GroupmatesContract()
        {
        }

        public GroupmatesContract(List<string> members)
        {
            this.Members = members;
        }
    }

    /// <summary>
    /// A broadcast to a group; the server fills in SourceUserID before delivering it.
    /// </summary>
    public class BroadcastContract
    {
        public BroadcastContract()
        {
        }

        public BroadcastContract(string groupID, int infoType, byte[] info, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            this.GroupID = groupID;
            this.InfoType = infoType;
            this.Info = info;
            this.ActionTypeOnChannelIsBusy = actionTypeOnChannelIsBusy;
        }

        public string SourceUserID { get; set; }
        public string GroupID { get; set; }
        public int InfoType { get; set; }
        public byte[] Info { get; set; }
        public ActionTypeOnChannelIsBusy ActionTypeOnChannelIsBusy { get; set; }
    }
}
