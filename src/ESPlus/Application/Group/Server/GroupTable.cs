using System.Collections.Generic;

namespace ESPlus.Application.Group.Server
{
    /// <summary>
    /// 组成员表：the application fills it; the server only reads it.
    /// </summary>
    internal class GroupTable
    {
        private Dictionary<string, List<string>> members = new Dictionary<string, List<string>>();
        private object locker = new object();

        /// <summary>
        /// Puts the user in the group, creating the group on first use; adding twice does nothing.
        /// </summary>
        public void AddMember(string groupID, string userID)
        {
            lock (this.locker)
            {
                List<string> list;
                if (!this.members.TryGetValue(groupID, out list))
                {
                    list = new List<string>();
                    this.members.Add(groupID, list);
                }

                if (!list.Contains(userID))
                {
                    list.Add(userID);
                }
            }
        }

        /// <summary>
        /// A copy of the group's members; empty for an unknown group.
        /// </summary>
        public List<string> GetMembers(string groupID)
        {
            lock (this.locker)
            {
                List<string> list;
                return groupID != null && this.members.TryGetValue(groupID, out list) ? new List<string>(list) : new List<string>();
            }
        }

        /// <summary>
        /// The other members of every group the user is in, each once.
        /// </summary>
        public List<string> GetGroupmates(string userID)
        {
            HashSet<string> groupmates = new HashSet<string>();
            lock (this.locker)
            {
                foreach (List<string> list in this.members.Values)
                {
                    if (list.Contains(userID))
                    {
                        groupmates.UnionWith(list);
                    }
                }
            }

            groupmates.Remove(userID);
            return new List<string>(groupmates);
        }
    }
}
