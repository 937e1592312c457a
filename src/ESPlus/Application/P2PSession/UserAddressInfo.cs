namespace ESPlus.Application.P2PSession
{
    /// <summary>
    /// A peer's addresses, as a P2P channel manager connects to them.
    /// </summary>
    internal class UserAddressInfo
    {
    }
}
