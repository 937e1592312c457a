namespace FrameHeaders
{
    /// <summary>
    /// 帧格式：起始标记、消息头长度及消息头解析
    /// </summary>
    internal interface FramingSettings
    {
        byte MessageStartToken { get; }
        int MessageHeaderLength { get; }
        MessageFraming.MessageHeader ParseFrame(byte[] array, int offset);
    }
}
