using Messages;

namespace MessagePipes
{
    /// <summary>
    /// 消息管道：返回null表示消息被丢弃
    /// </summary>
    internal interface IMessagePipe
    {
        Message ProcessOutgoing(Message message);
        Message ProcessIncoming(Message message);
    }
}
