namespace ESPlus.Application.Basic
{
    /// <summary>
    /// 进程内的配置：授权用户与本机地址
    /// </summary>
    public class ConfigurationAccessor
    {
        private static ConfigurationAccessor instance = new ConfigurationAccessor();

        public static ConfigurationAccessor GetInstance()
        {
            return instance;
        }

        public string AuthorizedUser { get; set; }

        public string MyAddress { get; set; }
    }
}
