using System;

namespace MessageHeaders
{
    /// <summary>
    /// 消息头：发送者、接收者、消息类型与消息ID
    /// </summary>
    internal interface GroupResponseHeader : ICloneable
    {
        string UserID { get; set; }
        string DestUserID { get; set; }
        int MessageType { get; set; }
        int MessageID { get; }
    }
}
