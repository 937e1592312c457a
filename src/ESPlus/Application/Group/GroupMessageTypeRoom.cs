namespace ESPlus.Application.Group
{
    /// <summary>
    /// 组的消息类型，与其它Room的取值互不相同
    /// </summary>
    public class GroupMessageTypeRoom
    {
        public int GetGroupMembers { get { return 1201; } }
        public int BroadcastByServer { get { return 1202; } }

        /// <summary>
        /// The server's delivery of a broadcast to each other online member.
        /// </summary>
        public int BroadcastNotify { get { return 1203; } }

        /// <summary>
        /// Sent by the server to a user's online groupmates; the header's UserID is that user.
        /// </summary>
        public int GroupmateConnectedNotify { get { return 1204; } }
        public int GroupmateOfflineNotify { get { return 1205; } }

        public bool Contains(int messageType)
        {
            return messageType == this.GetGroupMembers ||
                messageType == this.BroadcastByServer ||
                messageType == this.BroadcastNotify ||
                messageType == this.GroupmateConnectedNotify ||
                messageType == this.GroupmateOfflineNotify;
        }
    }
}
