namespace StringCoding
{
    /// <summary>
    /// Header of a delimited-text message.
    /// </summary>
    internal class TextMessageHeader : MessageHeader
    {
        public TextMessageHeader(string userID, string destUserID, int messageType, int messageID)
        {
            this.UserID = userID;
            this.DestUserID = destUserID;
            this.MessageType = messageType;
            this.MessageID = messageID;
        }

        public string UserID { get; set; }
        public string DestUserID { get; set; }
        public int MessageType { get; set; }
        public int MessageID { get; private set; }

        public TokenCoding.IMessageEncoder StringEncoder
        {
            get { return Encoding.ByteCodec.GetInstance(); }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
