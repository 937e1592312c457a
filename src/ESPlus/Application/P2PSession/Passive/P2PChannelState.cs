namespace ESPlus.Application.P2PSession.Passive
{
    /// <summary>
    /// The state of one P2P channel, as a P2P channel manager reports it.
    /// </summary>
    internal class P2PChannelState
    {
    }
}
