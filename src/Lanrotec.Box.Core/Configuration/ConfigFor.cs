namespace Lanrotec.Box.Core.Configuration
{
    /// <summary>
    /// 用途
    /// </summary>
    public static class ConfigFor
    {
        /// <summary>
        /// Names the owner that each setting belongs to; "Lanrotec.Box" is the value used by
        /// SettingServiceBase.
        /// </summary>
        public const string SoltaLix = "Lanrotec.Box";
        public const string Sys = "SYS";
        public const string Plugin = "Plugin";
        public const string Template = "Template";
        /// <summary>
        /// The value is spelled "Languate" exactly as stored, and lookups depend on that spelling.
        /// </summary>
        public const string Languate = "Languate";
        public const string User = "User";
    }
}
