namespace BodySerialization
{
    /// <summary>
    /// 可写入字节流的消息体
    /// </summary>
    internal interface IMessageBody
    {
        int BodyTotalLength { get; }
        byte[] GetBytes();
        void ToStream(byte[] dst, int dstOffset);
    }
}
