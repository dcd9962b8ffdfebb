using Lanrotec.Core.Security;

namespace Lanrotec.Box.Core.Security
{
    public class MD5_Box : DES
    {
        public MD5_Box() : base((string)null)
        {

        }

        public static DES ResetPasswordCode = new DES("RESET_PASSWORD_KEY_PLACEHOLDER");
        public static DES UserPassword = new DES("USER_PASSWORD_KEY_PLACEHOLDER");
        public static DES ActiveUserCode = new DES("ACTIVE_USER_KEY_PLACEHOLDER");
        public static DES DownloadToken = new DES("DOWNLOAD_TOKEN_KEY_PLACEHOLDER");
    }
}
