using Lanrotec.Core.Security;

namespace Lanrotec.Core.Lic.Entities
{
    public static class EncryptHelper
    {
        /// <summary>
        /// Each call builds a new DES bound to key.
        /// </summary>
        public static DES Create(string key)
        {
            return new DES(key);
        }
    }

    /// <summary>
    /// 向版权授权中心注册的请求
    /// </summary>
    public class RegisterQuery
    {
        public string HardNo { get; set; }
        public string Feature { get; set; }
        public string Product { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// 授权中心不在本机可及的范围内：注册总是被拒绝，不返回注册码
        /// </summary>
        public RegisterResult Reg()
        {
            // Content is empty rather than null, so callers can test it with an emptiness check
            // alone.
            return new RegisterResult { Content = "" };
        }
    }

    public class RegisterResult
    {
        public string Content { get; set; }
    }
}
