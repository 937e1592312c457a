using System;
using System.Net;
using Messages;

namespace StreamMessages
{
    /// <summary>
    /// 流式消息：帧消息头加二进制消息体，一帧即一个UDP数据报
    /// </summary>
    internal class StreamMessage : Message
    {
        private StreamBody body;

        public StreamMessage(MessageFraming.MessageHeader header, byte[] data, int offset, IPEndPoint sourceAddress)
            : base(header, sourceAddress)
        {
            this.body = new StreamBody(data, offset);
        }

        public MessageFraming.MessageHeader GetHeader()
        {
            return (MessageFraming.MessageHeader)this.Header;
        }

        public StreamBody GetBody()
        {
            return this.body;
        }

        /// <summary>
        /// The whole frame, header then body, as sent in one datagram.
        /// </summary>
        public byte[] ToStream()
        {
            StreamHeaders.MessageHeader header = (StreamHeaders.MessageHeader)this.Header;
            byte[] frame = new byte[StreamHeaders.MessageHeader.HeaderLength + header.MessageBodyLength];
            header.ToStream(frame, 0);
            if (header.MessageBodyLength > 0)
            {
                Buffer.BlockCopy(this.body.Data, this.body.Offset, frame, StreamHeaders.MessageHeader.HeaderLength, header.MessageBodyLength);
            }

            return frame;
        }
    }

    /// <summary>
    /// The body bytes of a stream message, starting at Offset within Data.
    /// </summary>
    internal class StreamBody
    {
        public StreamBody(byte[] data, int offset)
        {
            this.Data = data;
            this.Offset = offset;
        }

        public byte[] Data { get; private set; }
        public int Offset { get; private set; }
    }
}
