using ESPlus.Application.Basic;

namespace ESPlus.Rooms.Basic
{
    /// <summary>
    /// 内置消息类型的取值，与其它Room的取值互不相同
    /// </summary>
    public class DefaultBasicMessageTypeRoom : BasicMessageTypeRoom
    {
        public override int PingByServer { get { return 1001; } }
        public override int PingByP2PChannel { get { return 1002; } }
        public override int PingAck { get { return 1003; } }
        public override int BeingPushedOutNotify { get { return 1004; } }
        public override int BeingKickedOutNotify { get { return 1005; } }
        public override int HeartBeat { get { return 1006; } }
        public override int GetMyIPE { get { return 1007; } }
        public override int GetUserIPE { get { return 1008; } }
        public override int GetAllOnlineUsers { get { return 1009; } }
        public override int QueryOnline { get { return 1010; } }
        public override int QueryOnlines { get { return 1011; } }
        public override int Logon { get { return 1012; } }
        public override int KickOut { get { return 1013; } }
    }
}
