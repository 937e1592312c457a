/*
 * Sends basic client requests over a channel session. Each operation builds a Message through the
 * shared MessageHelper, using m_userID and a type taken from the BasicMessageTypeRoom, then either
 * blocks on QueryResponse and deserializes the reply body or sends without waiting.
 * SetMessageType, SetMessageHelper and SetChannelSession must all be called before any operation,
 * because each operation dereferences those fields. The ping methods time the whole round trip
 * with DateTime.Now. RaisePushedOut and RaiseKickedOut raise the internal Closing event before the
 * matching public event.
 */
using System;
using System.Collections.Generic;
using ESBasic;
using ESPlus.Application.Basic;
using ESPlus.Application.Basic.Passive;
using Contracts;
using Messages;
using MessageSerialization;

namespace App.Basic.Outbound
{
    /// <summary>
    /// Client-side agent for the basic operations. Every request is built with m_userID as
    /// its user id, so SetUserId should be called before use; until then that id is the empty
    /// string.
    /// </summary>
    class BasicOutterAgent : IBasicOutter
    {
        /// <summary>
        /// Only SetUserId sets this flag, and nothing here clears it, so HasUserId stays true once
        /// an id has been given.
        /// </summary>
        bool m_isLogon = false;
        string m_userID = "";
        BasicMessageTypeRoom m_basicMessageTypeRoom = null;
        MessageHelper m_messageHelper = null;
        ChannelSession m_channelSession = null;
        ChannelHost m_channelHost = null;

        internal event CbGeneric Closing;
        public event CbGeneric BeingPushedOut;
        public event CbGeneric BeingKickedOut;

        public void SetChannel(ChannelHost channelHost)
        {
            m_channelHost = channelHost;
        }
        public bool HasUserId()
        {
            return m_isLogon;
        }

        public void SetUserId(string userID)
        {
            m_userID = userID;
            m_isLogon = true;
        }

        public BasicMessageTypeRoom GetMessageType()
        {
            return m_basicMessageTypeRoom;
        }

        public void SetMessageType(BasicMessageTypeRoom basicMessageTypeRoom)
        {
            m_basicMessageTypeRoom = basicMessageTypeRoom;
        }

        public void SetMessageHelper(MessageHelper messageHelper)
        {
            m_messageHelper = messageHelper;
        }

        public void SetChannelSession(ChannelSession channelSession)
        {
            m_channelSession = channelSession;
        }

        #region IBasicOutter 实现

        public int Ping()
        {
            // The measured time covers building the message as well as the blocking wait for
            // PingAck.
            DateTime start = DateTime.Now;
            Message uns = m_messageHelper.CreateMessage<EmptyContract>(m_userID, m_basicMessageTypeRoom.PingByServer, null);
            m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.PingAck);
            // The cast drops the fraction, so a 12.7 ms round trip is reported as 12.
            return (int)(DateTime.Now - start).TotalMilliseconds;
        }

        /// <summary>
        /// Same as Ping, but the request is addressed to targetUserID and goes through QueryResponseByServer.
        /// </summary>
        public int PingByServer(string targetUserID)
        {
            DateTime start = DateTime.Now;
            Message uns = m_messageHelper.CreateMessage<EmptyContract>(m_userID, m_basicMessageTypeRoom.PingByServer, null, targetUserID);
            m_channelSession.QueryResponseByServer(uns, m_basicMessageTypeRoom.PingAck);
            return (int)(DateTime.Now - start).TotalMilliseconds;
        }

        /// <summary>
        /// Throws if there is no P2P channel for targetUserID, so a ping never falls back to the server.
        /// The send discards the message when no channel exists and carries on when the channel is
        /// busy; the reply is then picked up by the sent message's id.
        /// </summary>
        public int PingByP2PChannel(string targetUserID)
        {
            if (!m_channelSession.IsP2PChannelExist(targetUserID))
            {
                throw new InvalidOperationException(BasicLanguage.GetValue("ZeroFramework.Class1.1016") + targetUserID + BasicLanguage.GetValue("ZeroFramework.Class1.1017"));
            }
            DateTime start = DateTime.Now;
            Message uns = m_messageHelper.CreateMessage<EmptyContract>(m_userID, m_basicMessageTypeRoom.PingByP2PChannel, null, targetUserID);
            m_channelSession.SendByP2PChannel(uns, ESFramework.Passive.ActionTypeOnNoP2PChannel.Discard, false, targetUserID, ESFramework.ActionTypeOnChannelIsBusy.Continue);

            m_channelSession.ResponseManager.PickupResponse(m_basicMessageTypeRoom.PingAck, uns.Header.MessageID);
            return (int)(DateTime.Now - start).TotalMilliseconds;
        }

        public System.Net.IPEndPoint GetMyIPE()
        {
            Message uns = m_messageHelper.CreateMessage(m_userID, m_basicMessageTypeRoom.GetMyIPE);

            // The reply is expected under the same message type as the request.
            Message resUns = m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.GetMyIPE);
            ESPlus.Application.Basic.UserIpeResContract con = m_messageHelper.DeserializeBody<ESPlus.Application.Basic.UserIpeResContract>(resUns);
            // con.IP goes straight to IPAddress.Parse, which throws if the text is not a valid
            // address.
            return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(con.IP), con.Port);
        }

        public System.Net.IPEndPoint GetUserIPE(string targetUserID)
        {
            ESPlus.Application.Basic.QueryIPEContract queryContract = new ESPlus.Application.Basic.QueryIPEContract(targetUserID);

            Message uns = m_messageHelper.CreateMessage<ESPlus.Application.Basic.QueryIPEContract>(m_userID, m_basicMessageTypeRoom.GetUserIPE, queryContract);

            Message resUns = m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.GetUserIPE);
            ESPlus.Application.Basic.UserIpeResContract con = m_messageHelper.DeserializeBody<ESPlus.Application.Basic.UserIpeResContract>(resUns);
            // A null IP in the reply gives a null endpoint. Any other IP is parsed and paired with
            // the reply's port.
            return con.IP == null ? null : new System.Net.IPEndPoint(System.Net.IPAddress.Parse(con.IP), con.Port);
        }

        public List<string> GetAllOnlineUsers()
        {
            Message uns = m_messageHelper.CreateMessage(m_userID, m_basicMessageTypeRoom.GetAllOnlineUsers);

            Message resUns = m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.GetAllOnlineUsers);
            ESPlus.Application.Basic.ResUsersContract con = m_messageHelper.DeserializeBody<ESPlus.Application.Basic.ResUsersContract>(resUns);
            // The list from the reply body is returned as it is.
            return con.UserList;
        }


        public bool IsUserOnline(string targetUserID)
        {
            ESPlus.Application.Basic.QueryOnlineContract queryContract = new ESPlus.Application.Basic.QueryOnlineContract(targetUserID);
            Message uns = m_messageHelper.CreateMessage<ESPlus.Application.Basic.QueryOnlineContract>(m_userID, m_basicMessageTypeRoom.QueryOnline, queryContract);

            Message resUns = m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.QueryOnline);
            ESPlus.Application.Basic.ResOnlineContract con = m_messageHelper.DeserializeBody<ESPlus.Application.Basic.ResOnlineContract>(resUns);
            return con.Online;
        }

        public Dictionary<string, bool> IsUserOnline(List<string> list)
        {
            // A null or empty list returns an empty dictionary without sending any request.
            if (list == null || list.Count == 0)
            {
                return new Dictionary<string, bool>();
            }

            Message uns = m_messageHelper.CreateMessage<List<string>>(m_userID, m_basicMessageTypeRoom.QueryOnlines, list);

            Message resUns = m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.QueryOnlines);
            // The reply body is the whole result, a map from each queried user id to its online
            // flag.
            return m_messageHelper.DeserializeBody<Dictionary<string, bool>>(resUns);
        }

      

        public ESPlus.Application.Basic.LogonFullResponse Logon(string systemToken, string password)
        {

            // The contract carries the password, the system token and this client's own address
            // from the configuration. The header still carries m_userID, so SetUserId should be
            // called before Logon.
            ESPlus.Application.Basic.ReqLogonContract ctt = new ESPlus.Application.Basic.ReqLogonContract(password, systemToken, ConfigurationAccessor.GetInstance().MyAddress);
            Message uns = m_messageHelper.CreateMessage<ESPlus.Application.Basic.ReqLogonContract>(m_userID, m_basicMessageTypeRoom.Logon, ctt);

            Message resUns = m_channelSession.QueryResponse(uns, m_basicMessageTypeRoom.Logon);
            // The reply is deserialized as ResLogonContract and returned through the
            // LogonFullResponse return type.
            return m_messageHelper.DeserializeBody<ESPlus.Application.Basic.ResLogonContract>(resUns);
        }

        public void SendHeartBeatMessage()
        {
            Message uns = m_messageHelper.CreateMessage<EmptyContract>(m_userID, m_basicMessageTypeRoom.HeartBeat, null, "Ping", 0);
            // The heartbeat is sent without waiting for a reply. A busy channel does not stop the
            // send.
            m_channelSession.Send(uns, false, ESFramework.ActionTypeOnChannelIsBusy.Continue);
        }

        public void KickOut(string targetUserID)
        {
            // The target id travels in the contract body, not the header, and no reply is awaited.
            Message uns = m_messageHelper.CreateMessage<ESPlus.Application.Basic.KickOutContract>(m_userID, m_basicMessageTypeRoom.KickOut, new ESPlus.Application.Basic.KickOutContract(targetUserID), "Ping");
            m_channelSession.Send(uns, false, ESFramework.ActionTypeOnChannelIsBusy.Continue);
        }
        
        #endregion

        internal void RaisePushedOut()
        {
            // Closing is raised first, so internal listeners act before the public BeingPushedOut
            // handlers. An event with no subscribers is skipped.
            if (Closing != null)
            {
                Closing();
            }
            if (BeingPushedOut != null)
            {
                BeingPushedOut();
            }
        }

        internal void RaiseKickedOut()
        {
            // The order matches RaisePushedOut: Closing first, then BeingKickedOut.
            if (Closing != null)
            {
                Closing();
            }
            if (BeingKickedOut != null)
            {
                BeingKickedOut();
            }
        }
    }
}
