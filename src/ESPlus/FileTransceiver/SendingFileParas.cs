namespace ESPlus.FileTransceiver
{
    /// <summary>
    /// 发送参数：文件包的大小与包之间的间隔。
    /// </summary>
    internal class SendingFileParas
    {
        public SendingFileParas(int filePackageSize, int sendingSpanInMSecs)
        {
            this.FilePackageSize = filePackageSize;
            this.SendingSpanInMSecs = sendingSpanInMSecs;
        }

        public int FilePackageSize { get; set; }

        public int SendingSpanInMSecs { get; set; }
    }

    /// <summary>
    /// Gives the sending parameters for an accepter; must not return null.
    /// </summary>
    internal interface IFileParasProvider
    {
        SendingFileParas GetSendingParas(string accepterID);
    }

    /// <summary>
    /// The same parameters for every accepter: 4 KB packages, 1 ms between them, so that the
    /// datagrams relayed through the server do not overrun the receiving sockets.
    /// </summary>
    internal class DefaultSendingParasProvider : IFileParasProvider
    {
        public SendingFileParas GetSendingParas(string accepterID)
        {
            return new SendingFileParas(4096, 1);
        }
    }
}
