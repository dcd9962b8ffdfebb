/*
 * Provides four shared DES instances, each keyed from a GlobalVariable password when the class is
 * first used.
 */
using Lanrotec.Box.Core.Framework;
using Lanrotec.Core.Security;

namespace Lanrotec.Box.Core.Security
{
    /// <summary>
    /// 对密码进行加密，MD5 Box
    /// </summary>
    public class MD5_Box : DES
    {
        /// <summary>
        /// The cast picks the DES string constructor, so this instance gets a null key.
        /// </summary>
        public MD5_Box() : base((string)null)
        {

        }

        public static DES ResetPasswordCode = new DES("RESET_PASSWORD_KEY_PLACEHOLDER");
        public static DES UserPassword = new DES("USER_PASSWORD_KEY_PLACEHOLDER");
        public static DES ActiveUserCode = new DES("ACTIVE_USER_KEY_PLACEHOLDER");
        public static DES DownloadToken = new DES("DOWNLOAD_TOKEN_KEY_PLACEHOLDER");
        /// <summary>
        /// Runs after the field initializers above, so each field is reassigned a DES keyed from
        /// GlobalVariable before any caller can read it.
        /// </summary>
        static MD5_Box()
        {
            ActiveUserCode = new DES(GlobalVariable.ActiveUser_Password);
            DownloadToken = new DES(GlobalVariable.DownloadToken_Password);
            ResetPasswordCode = new DES(GlobalVariable.ResetPasswordCode_Password);
            UserPassword = new DES(GlobalVariable.UserPassword_Password);
        }
    }
}
