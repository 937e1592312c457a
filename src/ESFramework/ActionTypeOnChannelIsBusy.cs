namespace ESFramework
{
    /// <summary>
    /// 通道繁忙时对消息的处理方式
    /// </summary>
    public enum ActionTypeOnChannelIsBusy
    {
        Continue = 0,
        Discard = 1
    }
}
