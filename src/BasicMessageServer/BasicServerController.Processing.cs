using System;
using System.Collections.Generic;
using System.Net ;

using ESFramework.Server.FrameworkCore;
using ESFramework.Server.UserManagement;
using ESPlus.Application.Basic.Server;
using ESPlus.Application.Basic;
using ESFramework;
using MessageSerialization;
using Messages;
using MessageHeaders;
using Contracts;


namespace BasicMessageServer
{
    internal partial class BasicServerController : IBasicController, IMessageProcessor
    {
        public bool CanProcess(int messageType)
        {
            return messageTypeRoom.Contains(messageType);
        }

        /// <summary>
        /// 处理消息。
        /// </summary>
        public Message ProcessMessage(Message message)
        {
            //【ping】
            if (message.Header.MessageType == this.messageTypeRoom.PingByServer)
            {
                if (NetServer.IsServerUser(message.Header.DestUserID))
                {		
                    GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                    header.MessageType = this.messageTypeRoom.PingAck;
                    return this.messageHelper.CreateMessage< EmptyContract>(header, null);
                }
                else
                {
                    this.messageChannel.PostMessage(message, ActionTypeOnChannelIsBusy.Continue);
                    return null;
                }
            }
            if (message.Header.MessageType == this.messageTypeRoom.PingAck)
            {
                if (!NetServer.IsServerUser(message.Header.DestUserID))
                {
                    this.messageChannel.PostMessage(message, ActionTypeOnChannelIsBusy.Continue);           
                }
                return null;
            }

            //【心跳】
            if (message.Header.MessageType == this.messageTypeRoom.HeartBeat)
            {
                return this.heartBeatEnabled ? message : null;
            }

            //【查询自己的IPE】
            if (message.Header.MessageType == this.messageTypeRoom.GetMyIPE)
            {
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                IPEndPoint userIpe = this.userManager.GetUserAddress(message.Header.UserID);
                UserIpeResContract userIpeContract = new UserIpeResContract(userIpe.Address.ToString(),userIpe.Port );
                return this.messageHelper.CreateMessage<UserIpeResContract>(header, userIpeContract);
            }

            //【查询某个用户的IPE】
            if (message.Header.MessageType == this.messageTypeRoom.GetUserIPE)
            {
                QueryIPEContract queryIpeContract = this.messageHelper.DeserializeBody<QueryIPEContract>(message);
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                UserData userData = this.platformUserManager.GetUserData(queryIpeContract.UserID);
                UserIpeResContract userIpeContract;
                if(userData != null)
                {
                    userIpeContract = new UserIpeResContract(userData.Address.Address.ToString(),userData.Address.Port );
                }
                else
                {
                    userIpeContract = new UserIpeResContract(null, 0);
                }
                return this.messageHelper.CreateMessage<UserIpeResContract>(header, userIpeContract);
            }

            //【登录】
            if (message.Header.MessageType == this.messageTypeRoom.Logon)
            {
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                ReqLogonContract logonReq = this.messageHelper.DeserializeBody<ReqLogonContract>(message);
                string sessionID = null;               
                
                //验证用户.
                LogonResult authResult;
                if (logonReq.AuthorizedUser != ConfigurationAccessor.GetInstance().AuthorizedUser)
                {
                    authResult = LogonResult.VersionMismatched;
                }
                else
                {
                    authResult = this.basicHandler.VerifyUser(logonReq.SystemToken, message.Header.UserID, logonReq.Password, out sessionID) ? LogonResult.Succeed : LogonResult.Failed;
                    if(authResult == LogonResult.Succeed && this.userManager.RelogonMode == RelogonMode.RejectNewLogon && this.platformUserManager.IsUserOnLine(message.Header.UserID))
                    {
                        sessionID = null ;
                        authResult = LogonResult.HadLoggedOn ;
                    }
                    if(authResult == LogonResult.Succeed &&  this.UserLoggedOn != null)
                    {
                        this.UserLoggedOn(message.Header.UserID , message.SourceAddress);
                    }
                }

                return this.messageHelper.CreateMessage<ResLogonContract>(header, new ResLogonContract(authResult, sessionID, this.relaySupported, this.secureLogon, this.pingSupported));
            }

            //【踢其他人出去】
            if (message.Header.MessageType == this.messageTypeRoom.KickOut)
            {
                KickOutContract kickOutContract = this.messageHelper.DeserializeBody<KickOutContract>(message);
                IPEndPoint ipe = this.userManager.GetUserAddress(kickOutContract.UserBeKickedOut);                     
                if (ipe != null)
                {
                    Message notifyMessage = this.messageHelper.CreateMessage<EmptyContract>("", this.messageTypeRoom.BeingKickedOutNotify, null, kickOutContract.UserBeKickedOut);
                    this.messageChannel.PostMessage(notifyMessage, ipe, ActionTypeOnChannelIsBusy.Continue);
                }
                return null;
            }
            if (message.Header.MessageType == messageTypeRoom.GetAllOnlineUsers)
            {
                List<string> list = userManager.GetOnlineUserList();

                ResUsersContract res = new ResUsersContract(list);
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                return this.messageHelper.CreateMessage<ResUsersContract>(header, res);
            }
            if (message.Header.MessageType == messageTypeRoom.QueryOnline)
            {
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                QueryOnlineContract reqContract = this.messageHelper.DeserializeBody<QueryOnlineContract>(message); 
                bool online = this.platformUserManager.IsUserOnLine(reqContract.UserID);
                ResOnlineContract res = new ResOnlineContract(online);
                return this.messageHelper.CreateMessage<ResOnlineContract>(header, res);
            }
            if (message.Header.MessageType == messageTypeRoom.QueryOnlines)
            {
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                List<string> reqContract = this.messageHelper.DeserializeBody<List<string>>(message);
                Dictionary<string, bool> dict = new Dictionary<string, bool>();
                foreach (string s in reqContract)
                {
                    dict.Add(s, this.platformUserManager.IsUserOnLine(s));
                }
                return this.messageHelper.CreateMessage<Dictionary<string, bool>>(header, dict);
            }

            return null;
        }
        #region 套接字IO的业务处理

        #region [踢人]

        public void KickOut(string userID)
        {
            IPEndPoint ipe = this.userManager.GetUserAddress(userID);
            if (ipe != null)
            {
                Message notifyMessage = this.messageHelper.CreateMessage<EmptyContract>("", this.messageTypeRoom.BeingKickedOutNotify, null, userID);
                this.messageChannel.PostMessage(notifyMessage, ipe, ActionTypeOnChannelIsBusy.Continue);
            }
        }
        #endregion
        #endregion 
    }
}
