using System.IO;
using ESBasic.Loggers;

namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 发送一个文件，从给定的偏移开始；包里的相对路径是文件名。
    /// </summary>
    internal class FileSender : ActiveSender
    {
        private string filePath;
        private ulong startOffset;

        public FileSender(IAgileLogger logger, TransferChannel transferChannel, string filePath, string accepterID, ulong startOffset)
            : base(logger, transferChannel, accepterID)
        {
            this.filePath = filePath;
            this.startOffset = startOffset;
        }

        protected override bool SendAll()
        {
            ulong transfered = this.startOffset;
            return this.SendFile(this.filePath, Path.GetFileName(this.filePath), this.startOffset, (ulong)new FileInfo(this.filePath).Length, ref transfered);
        }
    }
}
