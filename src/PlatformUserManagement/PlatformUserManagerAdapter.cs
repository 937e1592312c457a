/*
 * Wraps an IUserManager behind IPlatformUserManager and passes each query unchanged to the wrapped
 * manager. The only added logic is SelectOnlineUserFrom, which filters a caller's ID sequence by
 * online status.
 */
using System.Collections.Generic;
using ESFramework.Server.UserManagement;

namespace PlatformUserManagement
{
    /// <summary>
    /// 将IUserManager适配为IPlatformUserManager
    /// </summary>
    internal class PlatformUserManagerAdapter : IPlatformUserManager
    {
        /// <summary>
        /// Null after the parameterless constructor; SetUserManager must run before any member is
        /// used, or each call throws NullReferenceException.
        /// </summary>
        private IUserManager userManager;

        public PlatformUserManagerAdapter()
        {
        }

        public PlatformUserManagerAdapter(IUserManager mgr)
        {
            this.userManager = mgr;
        }

        public void SetUserManager(IUserManager mgr)
        {
            this.userManager = mgr;
        }

        public int UserCount
        {
            get { return this.userManager.UserCount; }
        }

        public bool IsUserOnLine(string userID)
        {
            return this.userManager.IsUserOnLine(userID);
        }

        public UserData GetUserData(string userID)
        {
            return this.userManager.GetUserData(userID);
        }

        public List<string> GetOnlineUserList()
        {
            return this.userManager.GetOnlineUserList();
        }

        /// <summary>
        /// Not part of IPlatformUserManager, so callers need the concrete adapter to reach it.
        /// </summary>
        public void SetUserP2PAddress(string userID, P2PAddress addr)
        {
            this.userManager.SetP2PAddress(userID, addr);
        }

        /// <summary>
        /// 从指定的列表中选出所有在线者
        /// </summary>
        public List<string> SelectOnlineUserFrom(IEnumerable<string> enumerable)
        {
            List<string> onlineUsers = new List<string>();
            // A null input yields an empty list rather than an exception.
            if (enumerable == null)
            {
                return onlineUsers;
            }

            foreach (string userID in enumerable)
            {
                // Checks each ID in input order, so an online ID that appears twice is added
                // twice; for example, [a, b, a] with only a online gives [a, a].
                if (this.userManager.IsUserOnLine(userID))
                {
                    onlineUsers.Add(userID);
                }
            }

            return onlineUsers;
        }
    }
}
