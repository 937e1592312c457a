// Stand-in: there is no P2P channel module here; this type only lets its interfaces compile.
namespace ESPlus.Application.P2PSession
{
    /// <summary>
    /// A peer's addresses, as a P2P channel manager connects to them.
    /// </summary>
    internal class UserAddressInfo
    {
    }
}
