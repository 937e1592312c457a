/*
 * Compile-time constants, both true, switching group broadcast and groupmate notification on.
 */
namespace Settings
{
    /// <summary>
    /// 用于设置框架的编译选项
    /// </summary>
    internal static class FeatureFlags
    {
        internal const bool AllowBroadcast = true;
        internal const bool AllowGroupmateNotify = true;
    }

}
