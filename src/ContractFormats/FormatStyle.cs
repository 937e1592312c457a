namespace ContractFormats
{
    /// <summary>
    /// 消息格式
    /// </summary>
    internal enum FormatStyle
    {
        Stream = 0
    }
}
