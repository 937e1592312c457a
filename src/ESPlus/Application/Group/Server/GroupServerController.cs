using System.Net;
using Contracts;
using ESFramework;
using ESFramework.Server.UserManagement;
using MessageHeaders;
using Messages;
using MessageSerialization;
using Settings;

namespace ESPlus.Application.Group.Server
{
    /// <summary>
    /// 服务端的组服务：answers member queries, relays broadcasts and tells groupmates of logons and
    /// offlines. A group message's header carries the server's ID as its UserID, so the sender is
    /// found by its address.
    /// </summary>
    internal class GroupServerController : IMessageProcessor
    {
        private GroupMessageTypeRoom messageTypeRoom;
        private GroupTable groups;
        private IUserManager userManager;
        private MessageHelper messageHelper;
        private MessageChannel messageChannel;

        public GroupServerController(GroupMessageTypeRoom messageTypeRoom, GroupTable groups, IUserManager userManager, MessageHelper messageHelper, MessageChannel messageChannel)
        {
            this.messageTypeRoom = messageTypeRoom;
            this.groups = groups;
            this.userManager = userManager;
            this.messageHelper = messageHelper;
            this.messageChannel = messageChannel;
        }

        public bool CanProcess(int messageType)
        {
            return this.messageTypeRoom.Contains(messageType);
        }

        public Message ProcessMessage(Message message)
        {
            if (message.Header.MessageType == this.messageTypeRoom.GetGroupMembers)
            {
                GroupContract request = this.messageHelper.DeserializeBody<GroupContract>(message);
                GroupResponseHeader header = this.messageHelper.CreateResponseHeader(message.Header);
                return this.messageHelper.CreateMessage<GroupmatesContract>(header, new GroupmatesContract(this.groups.GetMembers(request.GroupID)));
            }

            if (message.Header.MessageType == this.messageTypeRoom.BroadcastByServer && FeatureFlags.AllowBroadcast)
            {
                this.RelayBroadcast(message);
            }

            return null;
        }

        /// <summary>
        /// Delivers to the group's other online members; a sender not logged on is ignored.
        /// </summary>
        private void RelayBroadcast(Message message)
        {
            string sender = this.userManager.GetUserIdByAddress(message.SourceAddress);
            BroadcastContract broadcast = this.messageHelper.DeserializeBody<BroadcastContract>(message);
            if (sender == null || broadcast == null)
            {
                return;
            }

            broadcast.SourceUserID = sender;
            foreach (string member in this.groups.GetMembers(broadcast.GroupID))
            {
                if (member != sender)
                {
                    Message delivery = this.messageHelper.CreateMessage<BroadcastContract>(sender, this.messageTypeRoom.BroadcastNotify, broadcast, member);
                    this.messageChannel.PostMessage(delivery, member, broadcast.ActionTypeOnChannelIsBusy);
                }
            }
        }

        public void OnUserLoggedOn(string userID, IPEndPoint address)
        {
            this.NotifyGroupmates(userID, this.messageTypeRoom.GroupmateConnectedNotify);
        }

        public void OnUserOffline(UserData userData)
        {
            this.NotifyGroupmates(userData.UserID, this.messageTypeRoom.GroupmateOfflineNotify);
        }

        /// <summary>
        /// Groupmates not online are skipped by the channel.
        /// </summary>
        private void NotifyGroupmates(string userID, int messageType)
        {
            foreach (string groupmate in this.groups.GetGroupmates(userID))
            {
                Message notify = this.messageHelper.CreateMessage<EmptyContract>(userID, messageType, null, groupmate);
                this.messageChannel.PostMessage(notify, groupmate, ActionTypeOnChannelIsBusy.Continue);
            }
        }
    }
}
