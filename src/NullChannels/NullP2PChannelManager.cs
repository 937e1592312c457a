using ESFramework;
using NullChannels;
using Messages;

namespace NullChannels
{
    /// <summary>
    /// Provides an adapter whose members do nothing and report no channel.
    /// </summary>
    internal class NullP2PChannelManager
        : IChannelEventSink
    {
        #region im channel members
        /// <summary>
        /// Always reports failure without sending, whatever the busy-channel action.
        /// </summary>
        public bool SendMessage(string userID, Message message, bool post, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// No peer channel ever exists here.
        /// </summary>
        public bool IsP2PChannelExist(string userID)
        {
            return false;
        }
    }
}
