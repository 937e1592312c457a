/*
 * Wraps a set of group dependencies, supplied through the Set* methods, and uses them to ask the
 * server for a group's members and to broadcast to a group through the server. GetGroupMembers and
 * Broadcast both read messageHelper, messageTypeRoom, channelSession and appServerId, so those
 * setters have to run first, or the calls dereference null fields. The internal Raise* methods
 * pass member-connected, member-offline and broadcast notifications on to the public events.
 */
using ESPlus.Application.Group;
using ESPlus.Application.P2PSession.Passive;
using MessageSerialization;
using Messages;

namespace GroupClient
{
    /// <summary>
    /// GroupOutter 的摘要说明。
    /// </summary>
    internal class GroupClient2 : IGroupOutter
    {
        private GroupMessageTypeRoom messageTypeRoom;
        private MessageHelper messageHelper = null;
        private ChannelSession channelSession = null;
        private ChannelHost channelHost;
        /// <summary>
        /// Starts as an EmptyP2PController so the field is never null, and SetP2PController keeps
        /// that rule by swapping in a new EmptyP2PController when given null.
        /// </summary>
        private IP2PController p2pController = new EmptyP2PController();
        /// <summary>
        /// A separate flag lets HasAppServerId report whether SetAppServerId ever ran, whatever id
        /// value was passed.
        /// </summary>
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

        public void SetMessageHelper(MessageHelper helper)
        {
            this.messageHelper = helper;
        }

        public void SetMessageSender(ChannelSession session)
        {
            this.channelSession = session;
        }

        public void SetP2PController(IP2PController iP2PController)
        {
            p2pController = iP2PController == null ? new EmptyP2PController() : iP2PController;
        }

        public void SetChannelHost(ChannelHost host)
        {
            this.channelHost = host;
        }

        public bool HasAppServerId()
        {
            return appServerIdSet;
        }

        public void SetAppServerId(string appServerId)
        {
            this.appServerId = appServerId;
            appServerIdSet = true;
        }

        /// <summary>
        /// The null check skips raising when nothing is subscribed; the other two Raise methods
        /// follow the same pattern.
        /// </summary>
        internal void RaiseGroupmateConnected(string userID)
        {
            if (GroupmateConnected != null)
            {
                GroupmateConnected(userID);
            }
        }

        internal void RaiseGroupmateOffline(string userID)
        {
            if (GroupmateOffline != null)
            {
                GroupmateOffline(userID);
            }
        }

        internal void RaiseBroadcastReceived(string sourceUserID, string groupID, int infoType, byte[] info)
        {
            if (BroadcastReceived != null)
            {
                BroadcastReceived(sourceUserID, groupID, infoType, info);
            }
        }

        /// <summary>
        /// Builds a request addressed to appServerId with the GetGroupMembers type and a
        /// GroupContract holding the group id. It sends the request through QueryResponse with that
        /// same type and deserializes the reply body as GroupmatesContract, which is returned as
        /// Groupmates.
        /// </summary>
        public Groupmates GetGroupMembers(string groupID)
        {
            Message requestMessage = messageHelper.CreateMessage<GroupContract>(appServerId, messageTypeRoom.GetGroupMembers, new GroupContract(groupID));
            Message responseMessage = channelSession.QueryResponse(requestMessage, messageTypeRoom.GetGroupMembers);
            return messageHelper.DeserializeBody<GroupmatesContract>(responseMessage);

        }

        /// <summary>
        /// Broadcasts through the server rather than to each member. The group id goes both
        /// into the contract and into the message itself.
        /// </summary>
        public void Broadcast(string groupID, int infoType, byte[] info, ESFramework.ActionTypeOnChannelIsBusy actionTypeOnChannelIsBusy)
        {
            BroadcastContract broadcastContract = new BroadcastContract(groupID, infoType, info,actionTypeOnChannelIsBusy);
            Message requestMessage = messageHelper.CreateMessage<BroadcastContract>(appServerId, messageTypeRoom.BroadcastByServer, broadcastContract, groupID);
            // The busy-channel action is passed to Send and is also carried inside the contract
            // built above.
            channelSession.Send(requestMessage, true, actionTypeOnChannelIsBusy);
        }

        #endregion
    }


}
