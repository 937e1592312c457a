using System.Collections.Generic;

namespace ESPlus.Application.Basic
{
    public enum LogonResult
    {
        Succeed = 0,
        Failed,
        HadLoggedOn,
        VersionMismatched
    }

    public class LogonFullResponse
    {
        public LogonResult LogonResult { get; set; }
        public string SessionID { get; set; }
        public bool RelaySupported { get; set; }
        public bool SecureLogon { get; set; }
        public bool PingSupported { get; set; }
    }

    public class ResLogonContract : LogonFullResponse
    {
        public ResLogonContract()
        {
        }

        public ResLogonContract(LogonResult logonResult, string sessionID, bool relaySupported, bool secureLogon, bool pingSupported)
        {
            this.LogonResult = logonResult;
            this.SessionID = sessionID;
            this.RelaySupported = relaySupported;
            this.SecureLogon = secureLogon;
            this.PingSupported = pingSupported;
        }
    }

    /// <summary>
    /// Carries this process's AuthorizedUser, which the server compares with its own.
    /// </summary>
    public class ReqLogonContract
    {
        public ReqLogonContract()
        {
        }

        public ReqLogonContract(string password, string systemToken, string myAddress)
        {
            this.Password = password;
            this.SystemToken = systemToken;
            this.MyAddress = myAddress;
            this.AuthorizedUser = ConfigurationAccessor.GetInstance().AuthorizedUser;
        }

        public string Password { get; set; }
        public string SystemToken { get; set; }
        public string MyAddress { get; set; }
        public string AuthorizedUser { get; set; }
    }

    public class UserIpeResContract
    {
        public UserIpeResContract()
        {
        }

        public UserIpeResContract(string ip, int port)
        {
            this.IP = ip;
            this.Port = port;
        }

        public string IP { get; set; }
        public int Port { get; set; }
    }

    public class QueryIPEContract
    {
        public QueryIPEContract()
        {
        }

        public QueryIPEContract(string userID)
        {
            this.UserID = userID;
        }

        public string UserID { get; set; }
    }

    public class QueryOnlineContract
    {
        public QueryOnlineContract()
        {
        }

        public QueryOnlineContract(string userID)
        {
            this.UserID = userID;
        }

        public string UserID { get; set; }
    }

    public class ResOnlineContract
    {
        public ResOnlineContract()
        {
        }

        public ResOnlineContract(bool online)
        {
            this.Online = online;
        }

        public bool Online { get; set; }
    }

    public class ResUsersContract
    {
        public ResUsersContract()
        {
        }

        public ResUsersContract(List<string> userList)
        {
            this.UserList = userList;
        }

        public List<string> UserList { get; set; }
    }

    public class KickOutContract
    {
        public KickOutContract()
        {
        }

        public KickOutContract(string userBeKickedOut)
        {
            this.UserBeKickedOut = userBeKickedOut;
        }

        public string UserBeKickedOut { get; set; }
    }
}
