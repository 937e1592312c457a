namespace ESPlus.Application.P2PSession
{
    /// <summary>
    /// P2P会话的消息类型，与其它Room的取值互不相同
    /// </summary>
    internal class P2PSessionMessageTypeRoom
    {
        public int P2PLogon { get { return 1101; } }
        public int ReqUserData { get { return 1102; } }
        public int InviteTcpP2P { get { return 1103; } }
        public int GetMyPublicIPE { get { return 1104; } }
        public int ReceiveUdpP2PProbe { get { return 1105; } }
        public int GetMyPublicUdpPort { get { return 1106; } }

        public bool Contains(int messageType)
        {
            return messageType >= this.P2PLogon && messageType <= this.GetMyPublicUdpPort;
        }
    }
}
