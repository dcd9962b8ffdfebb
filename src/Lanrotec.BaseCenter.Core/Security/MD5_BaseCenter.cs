/*
 * Holds four shared DES instances, one each for reset-password codes, user passwords, active-user
 * codes and download tokens, whose keys are read from appSettings when the type is first
 * initialized.
 */
using System.Configuration;
using Lanrotec.Core.Security;
using System.Web;

namespace Lanrotec.BaseCenter.Core.Security
{
    public class MD5_BaseCenter : DES
    {
        /// <summary>
        /// These inline keys are assigned first; C# runs static field initializers before the
        /// static constructor body, which then replaces all four.
        /// </summary>
        public static DES ResetPasswordCode = new DES("0F0D5050-A3EA-4A49-BE22-1B6F8FB47F90");
        public static DES UserPassword = new DES("BD4F6135-F51A-4E1E-B359-1421C86E0F7D");
        public static DES ActiveUserCode = new DES("EDF8D434-94EC-43C5-BE7D-5C50D1EED7B6");
        public static DES DownloadToken = new DES("B9B78FDB-A316-4A0F-B651-65D5FD1BE3C0");

        /// <summary>
        /// Passes a null key to the DES base.
        /// </summary>
        public MD5_BaseCenter()
            : base(null)
        {
        }

        /// <summary>
        /// 密钥取自配置文件的 appSettings，与 Box 相同，两边的密码可以互认
        /// </summary>
        static MD5_BaseCenter()
        {
            ResetPasswordCode = new DES(ConfigurationManager.AppSettings["ResetPasswordCode_Password"]);
            UserPassword = new DES(ConfigurationManager.AppSettings["UserPassword_Password"]);
            ActiveUserCode = new DES(ConfigurationManager.AppSettings["ActiveUser_Password"]);
            DownloadToken = new DES(ConfigurationManager.AppSettings["DownloadToken_Password"]);
        }
    }
}
