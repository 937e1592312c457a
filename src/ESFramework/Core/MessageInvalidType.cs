namespace ESFramework.Core
{
    internal enum MessageInvalidType
    {
        Valid = 0,
        MessageSizeOverflow,
        DataLacked,
        InvalidHeader,
        InvalidToken
    }
}
