namespace ESFramework.Server.UserManagement
{
    /// <summary>
    /// The address a user accepts P2P connections on.
    /// </summary>
    public class P2PAddress
    {
        public P2PAddress()
        {
        }

        public P2PAddress(string ip, int port)
        {
            this.IP = ip;
            this.Port = port;
        }

        public string IP { get; set; }
        public int Port { get; set; }
    }
}
