using System.Collections.Generic;
using System.Net;
using ESBasic;

namespace ESFramework.Server.UserManagement
{
    /// <summary>
    /// 在线用户管理
    /// </summary>
    internal interface IUserManager
    {
        int UserCount { get; }
        RelogonMode RelogonMode { get; set; }

        /// <summary>
        /// Raised with the old session's data when a user logs on again from another address.
        /// </summary>
        event CbGeneric<UserData> SomeOneBeingPushedOut;

        /// <summary>
        /// Raised with the user's data when RemoveUser takes it offline.
        /// </summary>
        event CbGeneric<UserData> UserOffline;

        void AddUser(string userID, IPEndPoint address);
        void RemoveUser(UserData userData);
        string GetUserIdByAddress(IPEndPoint address);
        IPEndPoint GetUserAddress(string userID);
        UserData GetUserData(string userID);
        bool IsUserOnLine(string userID);
        List<string> GetOnlineUserList();
        void SetP2PAddress(string userID, P2PAddress address);
    }

    /// <summary>
    /// 同一用户再次登录时的处理方式
    /// </summary>
    public enum RelogonMode
    {
        /// <summary>
        /// The new logon succeeds and the old session is pushed out.
        /// </summary>
        PushOutOld = 0,

        /// <summary>
        /// The new logon is refused while the user is online.
        /// </summary>
        RejectNewLogon = 1
    }
}
