using Messages;

/// <summary>
/// 消息处理器：返回非null的消息将作为应答发回
/// </summary>
internal interface IMessageProcessor
{
    bool CanProcess(int messageType);
    Message ProcessMessage(Message message);
}

/// <summary>
/// 为消息类型选出处理器
/// </summary>
internal interface IMessageProcessorFactory
{
    IMessageProcessor FindProcesser(int messageType);
}
