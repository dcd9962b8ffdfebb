using Lanrotec.Core.Security;

namespace Lanrotec.BaseCenter.Core.Security
{
    public class MD5_BaseCenter : DES
    {
        public static DES ResetPasswordCode = new DES("0F0D5050-A3EA-4A49-BE22-1B6F8FB47F90");
        public static DES UserPassword = new DES("BD4F6135-F51A-4E1E-B359-1421C86E0F7D");
        public static DES ActiveUserCode = new DES("EDF8D434-94EC-43C5-BE7D-5C50D1EED7B6");
        public static DES DownloadToken = new DES("B9B78FDB-A316-4A0F-B651-65D5FD1BE3C0");

        public MD5_BaseCenter()
            : base((string)null)
        {
        }
    }
}
