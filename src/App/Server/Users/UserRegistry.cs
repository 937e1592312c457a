/*
 * Keeps a two-way mapping between user ids and IP endpoints in two dictionaries guarded by one
 * lock. Add and Remove update both dictionaries inside the same lock, so id-to-data and
 * address-to-id stay in step. Lookups for an unknown id or address return null or false. The list
 * methods return copies taken under the lock.
 */
using System.Collections.Generic;
using System.Net;
using ESFramework.Server.UserManagement;

namespace App.Server.Users
{
    /// <summary>
    /// 用户关系表
    /// </summary>
    sealed class UserRegistry
    {
        /// <summary>
        /// Every member takes this single lock, so no reader sees one dictionary updated without
        /// the other.
        /// </summary>
        object m_locker = new object();

        /// <summary>
        /// Maps a user id to its full record, address included.
        /// </summary>
        IDictionary<string, UserData> m_userIDEpDic = new Dictionary<string, UserData>();
        /// <summary>
        /// Maps an address back to a user id, so lookups by address need no scan.
        /// </summary>
        IDictionary<IPEndPoint, string> m_epUserIDDic = new Dictionary<IPEndPoint, string>();        


        public void Add(UserData userData)
        {
            lock (m_locker)
            {
                // Throws on a duplicate id or address before either map is changed.
                if (m_epUserIDDic.ContainsKey(userData.Address))
                {
                    throw new System.ArgumentException("The address is already registered to another user.");
                }
                m_userIDEpDic.Add(userData.UserID, userData);
                m_epUserIDDic.Add(userData.Address, userData.UserID);
            }
        }

        public void Remove(string key)
        {
            lock (m_locker)
            {
                UserData userData = null;
                // An unknown id leaves both dictionaries unchanged.
                if (m_userIDEpDic.ContainsKey(key))
                {
                    userData = m_userIDEpDic[key];
                }
                if (userData != null)
                {
                    m_userIDEpDic.Remove(key);
                    // The reverse entry is found through the address stored in the removed record.
                    m_epUserIDDic.Remove(userData.Address);
                }   
            }
        }
        public string GetUserIdByAddress(IPEndPoint key)
        {
            lock (m_locker)
            {
                return m_epUserIDDic.ContainsKey(key) ? m_epUserIDDic[key] : null;
            }
        }

        public UserData GetUser(string key)
        {
            lock (m_locker)
            {
                return m_userIDEpDic.ContainsKey(key) ? m_userIDEpDic[key] : null;
            }
        }

        public UserData GetUserByAddress(IPEndPoint key)
        {
            lock (m_locker)
            {
                // This takes two steps: address to id in the reverse map, then id to record in the
                // forward map.
                return m_epUserIDDic.ContainsKey(key) ? m_userIDEpDic[m_epUserIDDic[key]] : null;
            }
        }
     
        public bool ContainsUser(string key)
        {
            lock (m_locker)
            {
                return m_userIDEpDic.ContainsKey(key);
            }
        }

         public bool ContainsAddress(IPEndPoint key)
        {
            lock (m_locker)
            {
                return m_epUserIDDic.ContainsKey(key);
            }
        }

        public IPEndPoint GetAddress(string key)
        {
            lock (m_locker)
            {
                // An unknown id returns null rather than throwing.
                return m_userIDEpDic.ContainsKey(key) ? m_userIDEpDic[key].Address : null;
            }
        }

        /// <summary>
        /// Clear all userdatas
        /// </summary>
        public void Clear()
        {
            lock (m_locker)
            {
                m_userIDEpDic.Clear();
                m_epUserIDDic.Clear();
            }
        }

        public List<string> GetUserIds()
        {
            lock (m_locker)
            {
                // The copy is a snapshot, so later Add or Remove calls do not change the returned
                // list.
                return new List<string>(m_userIDEpDic.Keys);
            }
        }

        public List<UserData> GetUsers()
        {
            lock (m_locker)
            {
                return new List<UserData>(m_userIDEpDic.Values);
            }
        }

        public int GetCount()
        {
            lock (m_locker)
            {
                // While the dictionaries are in step, this count also equals the number of
                // registered addresses.
                return m_userIDEpDic.Count;
            }
        }
       
    }

}
