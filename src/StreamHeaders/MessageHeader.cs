using System;
using System.Buffers.Binary;

namespace StreamHeaders
{
    /// <summary>
    /// Fixed-length frame header: start token, message type, message ID and body length as
    /// little-endian int32s, then user ID and destination ID as zero-padded UTF-8 fields.
    /// </summary>
    internal class MessageHeader : MessageFraming.MessageHeader
    {
        public const byte StartToken = 0xAB;
        public const int IDFieldLength = 32;
        public const int HeaderLength = 1 + 4 + 4 + 4 + IDFieldLength * 2;

        private byte startToken = StartToken;

        public MessageHeader(string userID, int messageType, int messageBodyLength, string destUserID, int messageID)
        {
            this.UserID = userID;
            this.MessageType = messageType;
            this.MessageBodyLength = messageBodyLength;
            this.DestUserID = destUserID;
            this.MessageID = messageID;
        }

        public string UserID { get; set; }
        public string DestUserID { get; set; }
        public int MessageType { get; set; }
        public int MessageID { get; private set; }
        public int MessageBodyLength { get; private set; }

        /// <summary>
        /// The token byte this header was parsed from, so a parser can reject a wrong one.
        /// </summary>
        byte MessageFraming.MessageHeader.StartToken
        {
            get { return this.startToken; }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public static MessageHeader Parse(byte[] array, int offset)
        {
            MessageHeader header = new MessageHeader(
                ReadID(array, offset + 13),
                BinaryPrimitives.ReadInt32LittleEndian(array.AsSpan(offset + 1)),
                BinaryPrimitives.ReadInt32LittleEndian(array.AsSpan(offset + 9)),
                ReadID(array, offset + 13 + IDFieldLength),
                BinaryPrimitives.ReadInt32LittleEndian(array.AsSpan(offset + 5)));
            header.startToken = array[offset];
            return header;
        }

        /// <summary>
        /// Writes the header's HeaderLength bytes into dst at offset.
        /// </summary>
        public void ToStream(byte[] dst, int offset)
        {
            dst[offset] = StartToken;
            BinaryPrimitives.WriteInt32LittleEndian(dst.AsSpan(offset + 1), this.MessageType);
            BinaryPrimitives.WriteInt32LittleEndian(dst.AsSpan(offset + 5), this.MessageID);
            BinaryPrimitives.WriteInt32LittleEndian(dst.AsSpan(offset + 9), this.MessageBodyLength);
            WriteID(this.UserID, dst, offset + 13);
            WriteID(this.DestUserID, dst, offset + 13 + IDFieldLength);
        }

        private static void WriteID(string id, byte[] dst, int offset)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(id ?? "");
            if (bytes.Length > IDFieldLength)
            {
                throw new ArgumentException("An ID is longer than " + IDFieldLength + " UTF-8 bytes: " + id);
            }

            Array.Clear(dst, offset, IDFieldLength);
            Buffer.BlockCopy(bytes, 0, dst, offset, bytes.Length);
        }

        private static string ReadID(byte[] array, int offset)
        {
            int length = Array.IndexOf(array, (byte)0, offset, IDFieldLength) - offset;
            return System.Text.Encoding.UTF8.GetString(array, offset, length < 0 ? IDFieldLength : length);
        }
    }
}
