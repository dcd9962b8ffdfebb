 

using System.Security.Cryptography;
using System.Web;

namespace Lanrotec.BaseCenter.Core.Security
{
    public class MD5_BaseCenter:Lanrotec.Core.Security.DES
    {
        
        public static Lanrotec.Core.Security.DES ResetPasswordCode = new Lanrotec.Core.Security.DES("F1q7y8i");

         
        public static Lanrotec.Core.Security.DES UserPassword = new Lanrotec.Core.Security.DES("P3y0s6I");

        
        public static Lanrotec.Core.Security.DES ActiveUserCode = new Lanrotec.Core.Security.DES("Y1l5q8N");

        
        public static Lanrotec.Core.Security.DES DownloadToken = new Lanrotec.Core.Security.DES("I7r8t8c");
    }
}
