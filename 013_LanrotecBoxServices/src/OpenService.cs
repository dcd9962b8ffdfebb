using System.Web;
using System.Web.SessionState;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core;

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
        /// The params form lets callers pass zero or more ids. 打开地址为设置 Box.Services/OpenFileUrl 加上提取码与文件编号；
        /// isAbs 时以 MyContext.ExternalUrl 开头（给站外的程序取文件用）
        /// </summary>
        public static string GetOpenUrl(bool isAbs, string code, params string[] ids)
        {
            var url = string.Format("{0}?code={1}&id={2}", WebUtils.ResolveUrl(ApplicationContext.Configuration.GetSetting("Box.Services", "OpenFileUrl")), HttpUtility.UrlEncode(code), HttpUtility.UrlEncode(string.Join(",", ids)));
            return isAbs ? Lanrotec.Box.Core.MyContext.ExternalUrl.TrimEnd('/') + url : url;
        }

        public static ActionResult GetInitInfo()
        {
            return null;
        }
    }
}
