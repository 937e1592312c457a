// Stand-in: the framework's texts are hidden and not written here.
namespace ESPlus.Application.Basic
{
    /// <summary>
    /// The framework's texts are hidden behind keys and not written here: a key stands for itself.
    /// </summary>
    internal static class BasicLanguage
    {
        public static string GetValue(string key)
        {
            return key;
        }
    }
}
