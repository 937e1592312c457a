using ESPlus.Application.Group;
using ESPlus.Application.P2PSession.Passive;
using ESPlus.Application.Group.Passive;
using ZHELOW0thsdTlr4jg3;

namespace GroupClient
{
    /// <summary>
    /// GroupOutter 的摘要说明。
    /// </summary>
    internal class GroupClient2 : IGroupOutter
    {
        private GroupMessageTypeRoom messageTypeRoom;
        private XOC8O1CtPxV4wVIECm7.MessageHelper messageHelper = null;
        private GhIbnsX2DwRrKnbwiGo.ChannelSession channelSession = null;
        private jdmCRHX0EPeRPtlBrxV.ChannelHost channelHost;
        private IP2PController p2pController = new EmptyP2PController();
        private bool appServerIdSet = false;
        private string appServerId = "";
        public event ESBasic.CbGeneric<string> GroupmateConnected;
        public event ESBasic.CbGeneric<string> GroupmateOffline;
        public event ESBasic.CbGeneric<string, string, int, byte[]> BroadcastReceived;

        #region IGroupOutter 成员

        public void SetGroupMessageType(GroupMessageTypeRoom typeRoom)
        {
            this.messageTypeRoom = typeRoom;
        }

        public void SetContractHost(XOC8O1CtPxV4wVIECm7.MessageHelper helper)
        {
            this.messageHelper = helper;
        }

        public void SetMessageSender(GhIbnsX2DwRrKnbwiGo.ChannelSession session)
        {
            this.channelSession = session;
        }

        public void SetP2PController(IP2PController iP2PController)
        {
            // A null controller is replaced with the empty one so later calls never need a null
            // check.
            p2pController = iP2PController == null ? new EmptyP2PController() : iP2PController;
        }

        public void SetMessageCodec(jdmCRHX0EPeRPtlBrxV.ChannelHost host)
        {
            this.channelHost = host;
        }

        public bool HasAppServerId()
        {
            return appServerIdSet;
        }

        public void SetAppServerId(string text)
        {
            appServerId = text;
            // This flag is kept apart from the id value, so HasAppServerId reports only whether
            // the setter ran, even if it was given an empty string.
            appServerIdSet = true;
        }

        internal void RaiseGroupmateConnected(string text)
        {
            // Raising events with no subscribers is skipped instead of throwing.
            if (GroupmateConnected != null)
            {
                GroupmateConnected(text);
            }
        }

        internal void RaiseGroupmateOffline(string text)
        {
            if (GroupmateOffline != null)
            {
                GroupmateOffline(text);
            }
        }

        internal void RaiseBroadcastReceived(string text, string text2, int num, byte[] array)
        {
            if (BroadcastReceived != null)
            {
                BroadcastReceived(text, text2, num, array);
            }
        }

        /// <summary>
        /// Requests the member list and waits for the reply on the same message type; it relies on
        /// messageHelper, channelSession, messageTypeRoom and the app server id having been set
        /// before the call.
        /// </summary>
        public Groupmates GetGroupMembers(string groupID)
        {
            Message requestMessage = messageHelper.TWQRZnnNHL<GroupContract>(appServerId, messageTypeRoom.GetGroupMembers, new GroupContract(groupID));
            Message responseMessage = channelSession.dYgGQWv050(requestMessage, messageTypeRoom.GetGroupMembers);
            return messageHelper.vnRcoO40m6<GroupmatesContract>(responseMessage);

        }

        /// <summary>
        /// Broadcasts through the server rather than to each member. The group id in text goes both
        /// into the contract and into the message itself.
        /// </summary>
        public void Broadcast(string text, int infoType, byte[] info, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            BroadcastContract broadcastContract = new BroadcastContract(text, infoType, info,actionTypeOnChannelIsBusy);
            Message requestMessage = messageHelper.TWQRZnnNHL<BroadcastContract>(appServerId, messageTypeRoom.BroadcastByServer, broadcastContract, text);
            channelSession.nludOiutdd(requestMessage, true, actionTypeOnChannelIsBusy);
        }

        #endregion
    }


}
