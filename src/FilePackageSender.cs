using Messages;
using ESFramework;
using MessageSerialization;

internal class FilePackageSender : TransferChannel
{
	public FilePackageSender(string curUserID, int _filePackageMessageType, ChannelSession _messageTransceiver, MessageHelper helper)
	{
		this.currentUserID = curUserID;
		this.filePackageMessageType = _filePackageMessageType;
		this.channelSession = _messageTransceiver;
		this.messageHelper = helper;
	}

	public void SendFilePackage(string text, ESPlus.FileTransceiver.FilePackage filePackage)
	{
		Message toBeSent = this.messageHelper.CreateMessage<ESPlus.FileTransceiver.FilePackage>(this.currentUserID, this.filePackageMessageType, filePackage, text);
		this.channelSession.Send(toBeSent, false, ActionTypeOnChannelIsBusy.Continue);
	}

	private string currentUserID;

	private MessageHelper messageHelper;

	private int filePackageMessageType;

	private ChannelSession channelSession = null;
}
