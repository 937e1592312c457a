using System;
using StringCoding;

namespace DelimitedMessages
{
    /// <summary>
    /// The delimited-text format: "userID|destID|type|id|text" ended by EndToken, as UTF-8.
    /// </summary>
    internal class MessageVerifier : IMessageVerifier
    {
        private const char Separator = '|';
        private const string EndToken = "\n";

        private TokenCoding.IMessageEncoder encoder = Encoding.ByteCodec.GetInstance();

        public string ExtractToken(byte[] array, int offset, int count)
        {
            return this.encoder.DecodeString(array, offset, count);
        }

        public bool MatchesDelimiter(string token)
        {
            return token != null && token.EndsWith(EndToken, StringComparison.Ordinal);
        }

        public MessageHeader ParseDelimited(string token)
        {
            string[] fields = token.Split(Separator, 5);
            int messageType;
            int messageID;
            if (fields.Length < 5 || !int.TryParse(fields[2], out messageType) || !int.TryParse(fields[3], out messageID))
            {
                return null;
            }

            return new TextMessageHeader(fields[0], fields[1], messageType, messageID);
        }
    }
}
