namespace Lanrotec.Box.Core.Configuration
{
    /// <summary>
    /// 配置类型
    /// </summary>
    public static class ConfigType
    {
        /// <summary>
        /// 根类
        /// </summary>
        public const string Root = "Root";
        /// <summary>
        /// 邮件配置
        /// </summary>
        public const string Mail = "Mail";
        /// <summary>
        /// 账户设置
        /// </summary>
        public const string Account = "Account";
        /// <summary>
        /// 文件操作设置
        /// </summary>
        public const string IO = "IO";
        /// <summary>
        /// 用户界面
        /// </summary>
        public const string UserUI = "User.UI";
        /// <summary>
        /// 用户空间设置
        /// </summary>
        public const string UserSpace = "UserSpace";
        /// <summary>
        /// 单位空间设置
        /// </summary>
        public const string OrgSpace = "OrgSpace";
        /// <summary>
        /// 空间设置
        /// </summary>
        public const string Space = "Space";
        /// <summary>
        /// 系统设置
        /// </summary>
        public const string SysSetting = "Sys.Setting";
        /// <summary>
        /// OA设置
        /// </summary>
        public const string OA = "OA";
        /// <summary>
        /// 基本
        /// </summary>
        public const string Base = "Base";
        /// <summary>
        /// 授权检查
        /// </summary>
        public const string LicCheck = "LC";
    }
}
