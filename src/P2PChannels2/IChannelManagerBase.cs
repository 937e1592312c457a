/*
 * Declares a P2P channel manager that binds a local port, connects to peers either synchronously
 * or asynchronously, closes channels per user, reports channel state, and raises events when
 * channels open or close.
 */
using System.Collections.Generic;
using ESBasic;
using ESPlus.Application.P2PSession;
using ESPlus.Application.P2PSession.Passive;

namespace P2PChannels2
{
    /// <summary>
    /// P2P连接管理器接口。
    /// </summary>
    internal interface IChannelManagerBase : IChannelEventSink
    {
        int LocalPortBinding { get; }
        bool EnableChannelWhenEstablished { get; set; }

        bool IsP2PChannelExist(string userID);
        void ConnectToPeer(UserAddressInfo address);
        void P2PConnectAsyn(UserAddressInfo address);

        void CloseChannel(string userID);
        void Start();
        void Stop();

        /// <summary>
        /// The overload with no parameters returns states keyed by string.
        /// </summary>
        Dictionary<string, P2PChannelState> GetP2PChannelState();
        P2PChannelState GetP2PChannelState(string userID);

        event CbGeneric<P2PChannelState> P2PChannelOpened;
        event CbGeneric<P2PChannelState> P2PChannelClosed;
    }
}
