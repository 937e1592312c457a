using System;
using System.Collections.Generic;
using System.Net;
using App.Server.Users;
using ESBasic;

namespace ESFramework.Server.UserManagement
{
    /// <summary>
    /// IUserManager over the UserRegistry of online users.
    /// </summary>
    internal class UserManager : IUserManager
    {
        private UserRegistry registry = new UserRegistry();
        private object locker = new object();

        public event CbGeneric<UserData> SomeOneBeingPushedOut;
        public event CbGeneric<UserData> UserOffline;

        public RelogonMode RelogonMode { get; set; }

        public int UserCount
        {
            get { return this.registry.GetCount(); }
        }

        /// <summary>
        /// Adds the user at its address. An earlier session of the same user at another address is
        /// replaced and reported through SomeOneBeingPushedOut; another user at the same address is
        /// replaced.
        /// </summary>
        public void AddUser(string userID, IPEndPoint address)
        {
            UserData pushedOut = null;
            lock (this.locker)
            {
                UserData old = this.registry.GetUser(userID);
                if (old != null)
                {
                    this.registry.Remove(userID);
                    pushedOut = old.Address.Equals(address) ? null : old;
                }

                string holder = this.registry.GetUserIdByAddress(address);
                if (holder != null)
                {
                    this.registry.Remove(holder);
                }

                this.registry.Add(new UserData { UserID = userID, Address = address, LastHeatTime = DateTime.Now });
            }

            if (pushedOut != null && this.SomeOneBeingPushedOut != null)
            {
                this.SomeOneBeingPushedOut(pushedOut);
            }
        }

        /// <summary>
        /// Takes this session of the user offline; ignored when the user is no longer online in
        /// it, as after a logon again since the caller read it.
        /// </summary>
        public void RemoveUser(UserData userData)
        {
            UserData removed;
            lock (this.locker)
            {
                removed = this.GetUserData(userData.UserID) == userData ? userData : null;
                if (removed != null)
                {
                    this.registry.Remove(userData.UserID);
                }
            }

            if (removed != null && this.UserOffline != null)
            {
                this.UserOffline(removed);
            }
        }

        public string GetUserIdByAddress(IPEndPoint address)
        {
            return address == null ? null : this.registry.GetUserIdByAddress(address);
        }

        public IPEndPoint GetUserAddress(string userID)
        {
            return userID == null ? null : this.registry.GetAddress(userID);
        }

        public UserData GetUserData(string userID)
        {
            return userID == null ? null : this.registry.GetUser(userID);
        }

        public bool IsUserOnLine(string userID)
        {
            return userID != null && this.registry.ContainsUser(userID);
        }

        public List<string> GetOnlineUserList()
        {
            return this.registry.GetUserIds();
        }

        public void SetP2PAddress(string userID, P2PAddress address)
        {
            UserData userData = this.GetUserData(userID);
            if (userData != null)
            {
                userData.PublicAddr = address;
            }
        }
    }
}
