using ESFramework.Server.UserManagement;

namespace ESPlus.Application.P2PSession
{
    public class P2PLogonContract
    {
        public P2PLogonContract()
        {
        }

        public P2PLogonContract(P2PAddress p2PAddress)
        {
            this.P2PAddress = p2PAddress;
        }

        public P2PAddress P2PAddress { get; set; }
    }

    public class ReqUserDataContract
    {
        public ReqUserDataContract()
        {
        }

        public ReqUserDataContract(string friendID)
        {
            this.FriendID = friendID;
        }

        public string FriendID { get; set; }
    }

    public class ResUserDataContract
    {
        public ResUserDataContract()
        {
        }

        public ResUserDataContract(string friendID, P2PAddress p2PAddress)
        {
            this.FriendID = friendID;
            this.P2PAddress = p2PAddress;
        }

        public string FriendID { get; set; }
        public P2PAddress P2PAddress { get; set; }
    }

    public class PublicIPEResponseContract
    {
        public PublicIPEResponseContract()
        {
        }

        public PublicIPEResponseContract(string ip, int port)
        {
            this.IP = ip;
            this.Port = port;
        }

        public string IP { get; set; }
        public int Port { get; set; }
    }

    public class ResPublicUdpPortContract
    {
        public ResPublicUdpPortContract()
        {
        }

        public ResPublicUdpPortContract(int port)
        {
            this.Port = port;
        }

        public int Port { get; set; }
    }
}
