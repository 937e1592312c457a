namespace InvalidMessages
{
    /// <summary>
    /// 将收到的数据报解析为消息
    /// </summary>
    internal interface IMessageParser
    {
        ParseResult ParseMessage(System.Net.IPEndPoint iPEndPoint, byte[] array);
    }
}
