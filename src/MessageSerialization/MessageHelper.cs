using Messages;
using MessageHeaders;

namespace MessageSerialization
{
    /// <summary>
    /// 构造消息、解析消息体及构造应答消息头
    /// </summary>
    internal interface MessageHelper
    {
        Message CreateMessage<TBody>(string userID, int messageType, TBody tBody, string destID, int messageID) where TBody : class;
        Message CreateMessage(string userID, int messageType);
        Message CreateMessage<TBody>(string userID, int messageType, TBody tBody) where TBody : class;
        Message CreateMessage<TBody>(string userID, int messageType, TBody tBody, string destID) where TBody : class;
        Message CreateMessage<TBody>(GroupResponseHeader header, TBody tBody) where TBody : class;
        TBody DeserializeBody<TBody>(Message message) where TBody : class, new();
        GroupResponseHeader CreateResponseHeader(GroupResponseHeader header);
    }
}
