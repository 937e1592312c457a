using ESFramework;
using Messages;

/// <summary>
/// The P2P channels a ChannelSession can send through.
/// </summary>
internal interface IChannelEventSink
{
    bool SendMessage(string userID, Message message, bool post, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy);
    bool IsP2PChannelExist(string userID);
}
