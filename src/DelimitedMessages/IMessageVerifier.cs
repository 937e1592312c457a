namespace DelimitedMessages
{
    /// <summary>
    /// Reads a delimited-text datagram: its token, its end token and its header.
    /// </summary>
    internal interface IMessageVerifier
    {
        string ExtractToken(byte[] array, int offset, int count);
        bool MatchesDelimiter(string token);

        /// <summary>
        /// The header fields of the token, or null when they are malformed.
        /// </summary>
        StringCoding.MessageHeader ParseDelimited(string token);
    }
}
