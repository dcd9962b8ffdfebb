using System.Configuration;

namespace Lanrotec.Box.Core.Framework
{
    /// <summary>
    /// 各类加密的密钥，取自配置文件的 appSettings（DES 密钥为 8 个字符）
    /// </summary>
    public static class GlobalVariable
    {
        /// <summary>
        /// Each get reads appSettings again and gives null for a missing key. MD5_Box reads these
        /// only once, in its static constructor.
        /// </summary>
        public static string ActiveUser_Password
        {
            get { return ConfigurationManager.AppSettings["ActiveUser_Password"]; }
        }

        public static string DownloadToken_Password
        {
            get { return ConfigurationManager.AppSettings["DownloadToken_Password"]; }
        }

        public static string ResetPasswordCode_Password
        {
            get { return ConfigurationManager.AppSettings["ResetPasswordCode_Password"]; }
        }

        public static string UserPassword_Password
        {
            get { return ConfigurationManager.AppSettings["UserPassword_Password"]; }
        }
    }
}
