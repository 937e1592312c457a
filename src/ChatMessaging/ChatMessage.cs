using System.Net;
using Messages;

namespace ChatMessaging
{
    /// <summary>
    /// A delimited-text message: its header and the token it was read from.
    /// </summary>
    internal class ChatMessage : Message
    {
        public ChatMessage(StringCoding.MessageHeader header, string text, IPEndPoint source)
            : base(header, source)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}
