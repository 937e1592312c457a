using System.Collections.Generic;
using System.Net;
using Modes;
using MuxSessions;

namespace ESFramework.Engine.Udp.EnhancedP2P
{
    /// <summary>
    /// Reliable sending over an IUdpNotifier: one ITransport per destination, payload IDs
    /// counting up from 1 per destination.
    /// </summary>
    internal class EnhancedUdpClient
    {
        private IUdpNotifier notifier;
        private int resendTimeoutInSecs;
        private Dictionary<IPEndPoint, ITransport> transports = new Dictionary<IPEndPoint, ITransport>();
        private Dictionary<IPEndPoint, ulong> lastIDs = new Dictionary<IPEndPoint, ulong>();

        public EnhancedUdpClient(IUdpNotifier notifier, int resendTimeoutInSecs = 30)
        {
            this.notifier = notifier;
            this.resendTimeoutInSecs = resendTimeoutInSecs;
        }

        /// <summary>
        /// Sends data as one whole payload (ChunkPosition.Ignore) through dest's transport,
        /// creating it on first use.
        /// </summary>
        public void SendPayload(IPEndPoint dest, byte[] data)
        {
            lock (this.transports)
            {
                ITransport transport;
                if (!this.transports.TryGetValue(dest, out transport))
                {
                    transport = new ITransport(this.notifier, dest, this.resendTimeoutInSecs);
                    this.transports.Add(dest, transport);
                    this.lastIDs.Add(dest, 0);
                }

                ulong id = ++this.lastIDs[dest];
                transport.SendPayload(id, data, 0, data.Length, ChunkPosition.Ignore);
            }
        }

        /// <summary>
        /// dest's transport, to hand it dest's acks and run its resend timer; null when nothing
        /// was sent there yet.
        /// </summary>
        public ITransport GetTransport(IPEndPoint dest)
        {
            lock (this.transports)
            {
                ITransport transport;
                return this.transports.TryGetValue(dest, out transport) ? transport : null;
            }
        }

        /// <summary>
        /// True when dest's window is full; false for a destination with no transport.
        /// </summary>
        public bool ChannelIsBusy(IPEndPoint dest)
        {
            lock (this.transports)
            {
                ITransport transport;
                return this.transports.TryGetValue(dest, out transport) && transport.IsWindowFull(1);
            }
        }
    }
}
