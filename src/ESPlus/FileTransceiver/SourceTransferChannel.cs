using ESFramework;
using MessageSerialization;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 服务端的文件包通道：经MessageChannel把文件包投递给接收者。
    /// </summary>
    internal class SourceTransferChannel : TransferChannel
    {
        private string sourceID;
        private int filePackageMessageType;
        private MessageChannel messageChannel;
        private MessageHelper messageHelper;

        /// <summary>
        /// sourceID becomes the packages' sender ID.
        /// </summary>
        public SourceTransferChannel(string sourceID, int filePackageMessageType, MessageChannel messageChannel, MessageHelper messageHelper)
        {
            this.sourceID = sourceID;
            this.filePackageMessageType = filePackageMessageType;
            this.messageChannel = messageChannel;
            this.messageHelper = messageHelper;
        }

        public void SendFilePackage(string accepterID, FilePackage filePackage)
        {
            this.messageChannel.PostMessage(this.messageHelper.CreateMessage<FilePackage>(this.sourceID, this.filePackageMessageType, filePackage, accepterID), accepterID, ActionTypeOnChannelIsBusy.Continue);
        }
    }
}
