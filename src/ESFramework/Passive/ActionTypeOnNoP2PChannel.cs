namespace ESFramework.Passive
{
    /// <summary>
    /// 没有P2P通道时对消息的处理方式
    /// </summary>
    public enum ActionTypeOnNoP2PChannel
    {
        Discard = 0,
        TransferByServer = 1
    }
}
