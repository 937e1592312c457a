/*
 * Sends file packages from one fixed sender through a channel session. Each package becomes a
 * message of the configured type, addressed to the given accepter, and is handed to the session.
 * The sender ID, message type, session and helper are all fixed when the object is built.
 */
using Messages;
using ESFramework;
using MessageSerialization;

internal class FilePackageSender : TransferChannel
{
	public FilePackageSender(string curUserID, int filePackageMessageType, ChannelSession channelSession, MessageHelper helper)
	{
		this.currentUserID = curUserID;
		this.filePackageMessageType = filePackageMessageType;
		this.channelSession = channelSession;
		this.messageHelper = helper;
	}

	public void SendFilePackage(string accepterID, ESPlus.FileTransceiver.FilePackage filePackage)
	{
		// The package is the message body, so serializing it is left to the message helper.
		Message toBeSent = this.messageHelper.CreateMessage<ESPlus.FileTransceiver.FilePackage>(this.currentUserID, this.filePackageMessageType, filePackage, accepterID);
		this.channelSession.Send(toBeSent, false, ActionTypeOnChannelIsBusy.Continue);
	}

	private string currentUserID;

	private MessageHelper messageHelper;

	private int filePackageMessageType;

	private ChannelSession channelSession = null;
}
