using System.Web;
using System.Web.SessionState;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// Read-only session state lets ASP.NET run this session's requests concurrently, but session
    /// writes made here are not kept.
    /// </summary>
    public class OpenService : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
        }

        public bool IsReusable
        {
            get
            {
                // Returning true lets ASP.NET reuse one instance across requests, so fields must
                // hold no per-request state.
                return true;
            }
        }

        public static void To404()
        {
        }

        /// <summary>
        /// The params form lets callers pass zero or more ids.
        /// </summary>
        public static string GetOpenUrl(bool isAbs, string code, params string[] ids)
        {
            return null;
        }

        public static ActionResult GetInitInfo()
        {
            return null;
        }
    }
}
