using System.Net;
using ChannelClient2;
using ESFramework;
using ESFramework.Server.UserManagement;
using Messages;

/// <summary>
/// 服务端向客户端投递消息的通道：按地址、按用户ID或按消息的接收者。
/// </summary>
internal class MessageChannel
{
    private IMessageChannel engine;
    private IUserManager userManager;

    public MessageChannel(IMessageChannel engine, IUserManager userManager)
    {
        this.engine = engine;
        this.userManager = userManager;
    }

    /// <summary>
    /// Posts to the message's DestUserID.
    /// </summary>
    public bool PostMessage(Message message, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
    {
        return this.PostMessage(message, message.Header.DestUserID, actionTypeOnChannelIsBusy);
    }

    /// <summary>
    /// False when the user is not online or the message was dropped on a busy channel.
    /// </summary>
    public bool PostMessage(Message message, string userID, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
    {
        IPEndPoint address = this.userManager.GetUserAddress(userID);
        return address != null && this.PostMessage(message, address, actionTypeOnChannelIsBusy);
    }

    public bool PostMessage(Message message, IPEndPoint address, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
    {
        return this.engine.PostMessageToClient(address, message, actionTypeOnChannelIsBusy);
    }
}
