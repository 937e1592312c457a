/*
 * Holds one online user's session record as public mutable fields, plus a Guid exposed through a
 * property; nothing here validates or synchronizes the values.
 */
using System;
using System.Net;

namespace ESFramework.Server.UserManagement
{
    //function: 存储当前在线用户的信息
    public sealed class UserData
    {
        /// <summary>
        /// Backing store for UserGuid; the property adds no checks.
        /// </summary>
        private Guid userGuid;

        //用户名
        public string UserName;
        //游戏实例名
        public string InstanceName;
        //账户ID  
        public string AccountID;
        //StandardID,用来唯一标识用户实例
        public string UserID;
        public object Anchor;
        //上次心跳响应时间
        public DateTime LastHeatTime;

        public P2PAddress PublicAddr;

        //用户的地址
        public IPEndPoint Address;
                
        //构建机器GUID,用于唯一标识一个会话. 客户端不需要知道
        public Guid UserGuid
        {
            set { this.userGuid = value; }

            get { return userGuid; }
        }
    }

}
