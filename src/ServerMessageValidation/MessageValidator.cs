/*
 * Turns one received datagram into a ParseResult. A null array gives null. An array over the size
 * limit, a token that fails the delimiter check, or a header that cannot be parsed each give an
 * invalid result with the matching reason. Otherwise the result is a ChatMessage built from the
 * parsed header, the token and the sender's endpoint.
 */
using DelimitedMessages;
using InvalidMessages;
using StringCoding;
using ChatMessaging;

namespace ServerMessageValidation
{
    internal class MessageValidator : IMessageParser
    {
        private IMessageVerifier m_HeaderHelper;
        private int m_maxMessageSize = 1024;

        private string m_appServerID = "";

        public MessageValidator(IMessageVerifier helper, int _maxMessageSize, string appServerID)
        {
            m_HeaderHelper = helper;
            m_maxMessageSize = _maxMessageSize;
            m_appServerID = appServerID;
        } 

        public ParseResult ParseMessage(System.Net.IPEndPoint iPEndPoint, byte[] array)
        {
            if (array == null)
            {
                return null;
            }

            // The limit is exclusive of equality, so an array of exactly m_maxMessageSize bytes
            // passes.
            if (array.Length > this.m_maxMessageSize)
            {
                return new ParseResult(iPEndPoint, ESFramework.Core.MessageInvalidType.MessageSizeOverflow);
            }

            // The token is extracted from the whole array, starting at offset 0.
            string messageToken = m_HeaderHelper.ExtractToken(array, 0, array.Length);
            if (!m_HeaderHelper.MatchesDelimiter(messageToken))
            {
                return new ParseResult(iPEndPoint, ESFramework.Core.MessageInvalidType.InvalidToken);
            }

            // ParseDelimited returning null is the only signal that the header is invalid.
            MessageHeader header = m_HeaderHelper.ParseDelimited(messageToken);
            if (header == null)
            {
                return new ParseResult(iPEndPoint, ESFramework.Core.MessageInvalidType.InvalidHeader);
            }
            else
            {
                ChatMessage message = new ChatMessage(header, messageToken, iPEndPoint);
                return new ParseResult(iPEndPoint, message);
            } 
        }
    }
}
