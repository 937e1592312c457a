using System;
using System.Net;
using ChannelClient2;
using ClientResponses;
using ESFramework;
using ESFramework.Passive;
using Messages;
using NullChannels;

/// <summary>
/// 客户端到服务器的会话：发送消息、发送并等待应答、经P2P通道发送。
/// </summary>
internal class ChannelSession
{
    private ClientChannel channel;
    private IPEndPoint serverAddress;
    private IChannelEventSink p2pChannelManager = new NullP2PChannelManager();
    private ResponseManager responseManager = new ResponseManager();

    public ChannelSession(ClientChannel channel, IPEndPoint serverAddress)
    {
        this.channel = channel;
        this.serverAddress = serverAddress;
    }

    public ResponseManager ResponseManager
    {
        get { return this.responseManager; }
    }

    /// <summary>
    /// How long a query waits for its reply before it throws TimeoutException.
    /// </summary>
    public int ResponseTimeoutInMSecs
    {
        get { return this.responseManager.TimeoutInMSecs; }
        set { this.responseManager.TimeoutInMSecs = value; }
    }

    /// <summary>
    /// The P2P channels; null restores the manager with no channels.
    /// </summary>
    public void SetP2PChannelManager(IChannelEventSink channelManager)
    {
        this.p2pChannelManager = channelManager ?? new NullP2PChannelManager();
    }

    /// <summary>
    /// Sends to the server, now or queued (post); false when dropped on a busy channel.
    /// </summary>
    public bool Send(Message message, bool post, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
    {
        return post ? this.channel.PostMessageToClient(this.serverAddress, message, actionTypeOnChannelIsBusy) : this.channel.SendMessageToClient(this.serverAddress, message, actionTypeOnChannelIsBusy);
    }

    public Message QueryResponse(Message message, int responseType)
    {
        return this.QueryResponseByServer(message, responseType);
    }

    /// <summary>
    /// Sends through the server and waits for the reply of responseType with the request's
    /// MessageID.
    /// </summary>
    public Message QueryResponseByServer(Message message, int responseType)
    {
        this.responseManager.Expect(responseType, message.Header.MessageID);
        this.Send(message, false, ActionTypeOnChannelIsBusy.Continue);
        return this.responseManager.PickupResponse(responseType, message.Header.MessageID);
    }

    public bool IsP2PChannelExist(string userID)
    {
        return this.p2pChannelManager.IsP2PChannelExist(userID);
    }

    /// <summary>
    /// With no P2P channel to destUserID the message is discarded or sent through the server, as
    /// actionTypeOnNoP2PChannel says.
    /// </summary>
    public bool SendByP2PChannel(Message message, ActionTypeOnNoP2PChannel actionTypeOnNoP2PChannel, bool post, string destUserID, ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
    {
        if (this.p2pChannelManager.IsP2PChannelExist(destUserID))
        {
            return this.p2pChannelManager.SendMessage(destUserID, message, post, actionTypeOnChannelIsBusy);
        }

        return actionTypeOnNoP2PChannel == ActionTypeOnNoP2PChannel.TransferByServer && this.Send(message, post, actionTypeOnChannelIsBusy);
    }
}
