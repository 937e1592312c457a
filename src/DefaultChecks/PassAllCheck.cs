using Messages;

namespace DefaultChecks
{
    /// <summary>
    /// Allows every message.
    /// </summary>
    internal class PassAllCheck : MessageChecks.IMessageFilter
    {
        public bool AllowOutgoing(Message message)
        {
            return true;
        }

        public bool AllowIncoming(Message message)
        {
            return true;
        }
    }
}
