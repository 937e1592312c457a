// Stand-in: there is no P2P channel module here; this type only lets its interfaces compile.
namespace ESPlus.Application.P2PSession.Passive
{
    /// <summary>
    /// The state of one P2P channel, as a P2P channel manager reports it.
    /// </summary>
    internal class P2PChannelState
    {
    }
}
