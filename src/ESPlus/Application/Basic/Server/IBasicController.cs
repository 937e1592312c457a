namespace ESPlus.Application.Basic.Server
{
    /// <summary>
    /// 服务端基础服务
    /// </summary>
    internal interface IBasicController
    {
        void KickOut(string userID);
    }

    /// <summary>
    /// 验证登录的用户
    /// </summary>
    public interface IBasicHandler
    {
        bool VerifyUser(string systemToken, string userID, string password, out string sessionID);
    }

    /// <summary>
    /// Verifies nobody: every user passes.
    /// </summary>
    public class EmptyBasicHandler : IBasicHandler
    {
        public bool VerifyUser(string systemToken, string userID, string password, out string sessionID)
        {
            sessionID = null;
            return true;
        }
    }
}
