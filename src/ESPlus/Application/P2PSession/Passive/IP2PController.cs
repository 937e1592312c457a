// Stand-in: there is no P2P channel module here; this type only lets its interfaces compile.
namespace ESPlus.Application.P2PSession.Passive
{
    /// <summary>
    /// 控制P2P通道的建立
    /// </summary>
    internal interface IP2PController
    {
    }

    /// <summary>
    /// Controls nothing; the default where no P2P channel module exists.
    /// </summary>
    internal class EmptyP2PController : IP2PController
    {
    }
}
