using System.Collections.Generic;
using System.Net;
using ESBasic;

namespace ESPlus.Application.Basic.Passive
{
    /// <summary>
    /// 客户端的基础操作
    /// </summary>
    public interface IBasicOutter
    {
        event CbGeneric BeingPushedOut;
        event CbGeneric BeingKickedOut;

        int Ping();
        int PingByServer(string targetUserID);
        int PingByP2PChannel(string targetUserID);
        IPEndPoint GetMyIPE();
        IPEndPoint GetUserIPE(string targetUserID);
        List<string> GetAllOnlineUsers();
        bool IsUserOnline(string targetUserID);
        Dictionary<string, bool> IsUserOnline(List<string> list);
        LogonFullResponse Logon(string systemToken, string password);
        void SendHeartBeatMessage();
        void KickOut(string targetUserID);
    }
}
