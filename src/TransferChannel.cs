using ESPlus.FileTransceiver;

/// <summary>
/// 文件包的发送通道。
/// </summary>
internal interface TransferChannel
{
    void SendFilePackage(string accepterID, FilePackage filePackage);
}
