using System.Net;

namespace ESFramework.Engine.Udp.EnhancedP2P
{
    /// <summary>
    /// Sends one datagram to an address.
    /// </summary>
    internal interface IUdpNotifier
    {
        void Send(byte[] data, IPEndPoint dest);
    }
}
