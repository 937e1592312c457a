using Messages;

namespace MessageTransforms
{
    /// <summary>
    /// 消息转换器
    /// </summary>
    internal interface IMessageFilter
    {
        Message ApplyInbound(Message message);
        Message ApplyOutbound(Message message);
    }
}
