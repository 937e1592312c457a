using MessageHeaders;

namespace MessageFraming
{
    /// <summary>
    /// 帧消息头：起始标记及消息体长度
    /// </summary>
    internal interface MessageHeader : GroupResponseHeader
    {
        byte StartToken { get; }
        int MessageBodyLength { get; }
    }
}
