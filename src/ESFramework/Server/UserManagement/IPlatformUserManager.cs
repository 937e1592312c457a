/*
 * Declares the user-query contract that ESPlus code relies on: the user count, online checks,
 * per-user data, the online list, and filtering a given ID list down to the online ones.
 */
using System.Collections.Generic;

namespace ESFramework.Server.UserManagement
{
    /// <summary>
    /// 完成ESPlus对IUserManager的访问
    /// </summary>
    public interface IPlatformUserManager
    {
        int UserCount { get; }
        bool IsUserOnLine(string userID);
        UserData GetUserData(string userID);
        List<string> GetOnlineUserList();

        /// <summary>
        /// 从指定的列表中选出所有在线者
        /// </summary>       
        List<string> SelectOnlineUserFrom(IEnumerable<string> enumerable);
    }
}
