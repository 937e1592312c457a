/*
 * Processes peer-to-peer session messages on the server. It claims every message type in the
 * configured type room. It records a user's P2P address on logon and answers requests for a
 * friend's public address, the caller's public endpoint and the caller's UDP source port. It
 * relays TCP invitations and UDP probes to their destination user. The setters supply the
 * collaborators and should all run before messages arrive, because ProcessMessage uses their
 * fields without null checks.
 */
using System;
using System.Net;
using ESPlus.Application.P2PSession;
using ESFramework;
using MessageHeaders;
using Messages;
using MessageSerialization;

internal class P2PMessageHandler : IMessageProcessor
{
	public void SetMessageHelper(MessageHelper helper)
	{
		this.messageHelper = helper;
	}

	public void SetMessageTypeRoom(ESPlus.Application.P2PSession.P2PSessionMessageTypeRoom p2PSessionMessageTypeRoom)
	{
		this.messageTypeRoom = p2PSessionMessageTypeRoom;
	}

	public void SetMessageSender(MessageChannel channel)
	{
		this.messageChannel = channel;
	}

	public void SetUserManager(ESFramework.Server.UserManagement.IUserManager userManager)
	{
		this.userManager = userManager;
	}

	public void SetPlatformUserManager(ESFramework.Server.UserManagement.IPlatformUserManager platformUserManager)
	{
		this.platformUserManager = platformUserManager;
	}

	public bool CanProcess(int messageType)
	{
		return this.messageTypeRoom.Contains(messageType);
	}

	/// <summary>
	/// Dispatches by comparing the header's type with each room type in turn, and returns a reply
	/// message or null. A type matching no branch also yields null.
	/// </summary>
	public Message ProcessMessage(Message message)
	{
		if (message.Header.MessageType == this.messageTypeRoom.P2PLogon)
		{
			P2PLogonContract p2PLogonContract = this.messageHelper.DeserializeBody<P2PLogonContract>(message);
			this.userManager.SetP2PAddress(message.Header.UserID, p2PLogonContract.P2PAddress);
			// Logon only stores the address the client reported, so no reply is built.
			return null;
		}
		if (message.Header.MessageType == this.messageTypeRoom.ReqUserData)
		{
			ReqUserDataContract reqUserDataContract = this.messageHelper.DeserializeBody<ReqUserDataContract>(message);
			ESFramework.Server.UserManagement.UserData userData = this.platformUserManager.GetUserData(reqUserDataContract.FriendID);
			GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
			// An unknown friend still gets a response, but its body is null rather than a
			// contract.
			return this.messageHelper.CreateMessage<ResUserDataContract>(header, (userData == null) ? null : new ResUserDataContract(reqUserDataContract.FriendID, userData.PublicAddr));
		}
		if (message.Header.MessageType == this.messageTypeRoom.InviteTcpP2P)
		{
			// Forwarded unchanged to the header's destination user instead of being answered here.
			this.messageChannel.PostMessage(message, message.Header.DestUserID, ActionTypeOnChannelIsBusy.Continue);
			return null;
		}
		if (message.Header.MessageType == this.messageTypeRoom.GetMyPublicIPE)
		{
			GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
			// The endpoint comes from the user manager's record for the sender's ID, not from the
			// packet's source address.
			IPEndPoint ipendPoint = this.userManager.GetUserAddress(message.Header.UserID);
			return this.messageHelper.CreateMessage<PublicIPEResponseContract>(header, new PublicIPEResponseContract(ipendPoint.Address.ToString(), ipendPoint.Port));
		}
		if (message.Header.MessageType == this.messageTypeRoom.ReceiveUdpP2PProbe)
		{
			this.messageChannel.PostMessage(message, message.Header.DestUserID, ActionTypeOnChannelIsBusy.Continue);
			return null;
		}
		if (message.Header.MessageType == this.messageTypeRoom.GetMyPublicUdpPort)
		{
			GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
			// Uses the source port of this request as the server received it, which can differ
			// from the port the client bound locally.
			return this.messageHelper.CreateMessage<ResPublicUdpPortContract>(header, new ResPublicUdpPortContract(message.SourceAddress.Port));
		}
		return null;
	}

	private MessageHelper messageHelper = null;

	private ESPlus.Application.P2PSession.P2PSessionMessageTypeRoom messageTypeRoom = null;

	private MessageChannel messageChannel = null;

	private ESFramework.Server.UserManagement.IUserManager userManager;

	private ESFramework.Server.UserManagement.IPlatformUserManager platformUserManager;
}
