using ESPlus.Application.Group;
using Messages;
using MessageSerialization;

namespace GroupClient
{
    /// <summary>
    /// 客户端处理服务器发来的组通知，并经GroupClient2引发事件。
    /// </summary>
    internal class GroupMessageProcessor : IMessageProcessor
    {
        private GroupClient2 groupClient;
        private GroupMessageTypeRoom messageTypeRoom;
        private MessageHelper messageHelper;

        public GroupMessageProcessor(GroupClient2 groupClient, GroupMessageTypeRoom messageTypeRoom, MessageHelper messageHelper)
        {
            this.groupClient = groupClient;
            this.messageTypeRoom = messageTypeRoom;
            this.messageHelper = messageHelper;
        }

        public bool CanProcess(int messageType)
        {
            return this.messageTypeRoom.Contains(messageType);
        }

        /// <summary>
        /// Always null: group messages are raised as GroupClient2's events, not passed on.
        /// </summary>
        public Message ProcessMessage(Message message)
        {
            int messageType = message.Header.MessageType;
            if (messageType == this.messageTypeRoom.BroadcastNotify)
            {
                BroadcastContract broadcast = this.messageHelper.DeserializeBody<BroadcastContract>(message);
                this.groupClient.RaiseBroadcastReceived(broadcast.SourceUserID, broadcast.GroupID, broadcast.InfoType, broadcast.Info);
            }
            else if (messageType == this.messageTypeRoom.GroupmateConnectedNotify)
            {
                this.groupClient.RaiseGroupmateConnected(message.Header.UserID);
            }
            else if (messageType == this.messageTypeRoom.GroupmateOfflineNotify)
            {
                this.groupClient.RaiseGroupmateOffline(message.Header.UserID);
            }

            return null;
        }
    }
}
