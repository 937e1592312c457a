// Stand-in: the helper library's type, written here from what this repository's callers need.
namespace ESBasic.Loggers
{
    /// <summary>
    /// 日志记录器。
    /// </summary>
    internal interface IAgileLogger
    {
        void LogWithTime(string msg);
    }

    /// <summary>
    /// Writes nothing.
    /// </summary>
    internal class EmptyAgileLogger : IAgileLogger
    {
        public void LogWithTime(string msg)
        {
        }
    }
}
