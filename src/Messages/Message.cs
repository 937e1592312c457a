using System.Net;
using MessageHeaders;

namespace Messages
{
    /// <summary>
    /// 消息：消息头及其来源地址
    /// </summary>
    internal class Message
    {
        public Message(GroupResponseHeader header, IPEndPoint sourceAddress)
        {
            this.Header = header;
            this.SourceAddress = sourceAddress;
        }

        public GroupResponseHeader Header { get; private set; }

        /// <summary>
        /// The address the datagram came from; null for a message built locally.
        /// </summary>
        public IPEndPoint SourceAddress { get; set; }
    }
}
