using System.Configuration;

namespace Lanrotec.Core
{
    /// <summary>
    /// 程序的设置与加密：设置取 appSettings 中键为 "节/名称" 的值，加密是以 DownloadToken_Password 为密钥的 DES
    /// </summary>
    public static class ApplicationContext
    {
        public static readonly SettingReader Configuration = new SettingReader();

        /// <summary>
        /// The key is read once, when the class is first used. Later config changes are not seen.
        /// </summary>
        public static readonly UnicodeEncryption Encryption = new UnicodeEncryption(ConfigurationManager.AppSettings["DownloadToken_Password"]);
    }

    public class SettingReader
    {
        public string GetSetting(string section, string name)
        {
            // For example, GetSetting("Mail", "Host") reads the key "Mail/Host". It is null when
            // the key is absent.
            return ConfigurationManager.AppSettings[section + "/" + name];
        }
    }

    /// <summary>
    /// 加密为只含 0-9A-F 的文字，可直接放进地址
    /// </summary>
    public class UnicodeEncryption : Security.DES
    {
        public UnicodeEncryption(string key) : base(key)
        {
        }

        public string EncryptToUnicode(string text)
        {
            return Encrypt(text);
        }

        public string DecryptFromUnicode(string text)
        {
            return Decrypt(text);
        }
    }
}
