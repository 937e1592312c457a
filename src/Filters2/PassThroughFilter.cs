using Messages;

namespace Filters2
{
    /// <summary>
    /// Transforms nothing.
    /// </summary>
    internal class PassThroughFilter : MessageTransforms.IMessageFilter
    {
        public Message ApplyInbound(Message message)
        {
            return message;
        }

        public Message ApplyOutbound(Message message)
        {
            return message;
        }
    }
}
