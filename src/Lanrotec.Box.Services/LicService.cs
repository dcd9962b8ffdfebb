/*
 * Exposes the license end check as a service call. MyContext.CheckEnd does the work, and an empty
 * string is returned when it returns normally.
 */
using System.Web;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Common;
using System.Data.SqlClient;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 授权服务
    /// </summary>
    public class LicService : ServiceBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string CheckEnd() {
            MyContext.CheckEnd();
            return "";
        }
    }
}
