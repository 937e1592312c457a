namespace ESFramework.Engine.Udp.EnhancedP2P
{
    /// <summary>
    /// Why a reliable session asks to be reset.
    /// </summary>
    internal enum SessionResetCause
    {
        /// <summary>
        /// The sending buffer had no room for another datagram.
        /// </summary>
        SendingCacheDetected = 0
    }
}
