using System;

namespace ESFramework.Engine.Udp.EnhancedP2P
{
    /// <summary>
    /// A sent datagram kept for resending: its bytes, its ID and when it was first sent.
    /// </summary>
    internal class EnhancedDatagram
    {
        private byte[] data;
        private DateTime timestamp = DateTime.Now;

        public EnhancedDatagram(byte[] data, ulong id)
        {
            this.data = data;
            this.ID = id;
        }

        public ulong ID { get; private set; }

        public byte[] GetEnhancedData()
        {
            return this.data;
        }

        /// <summary>
        /// When the datagram was created, i.e. first sent; resends don't change it.
        /// </summary>
        public DateTime GetTimestamp()
        {
            return this.timestamp;
        }
    }
}
