using Messages;

namespace MessageChecks
{
    /// <summary>
    /// 消息检查：返回false的消息被禁止
    /// </summary>
    internal interface IMessageFilter
    {
        bool AllowOutgoing(Message message);
        bool AllowIncoming(Message message);
    }
}
