using System.Collections.Specialized;
using System.Web;

namespace Lanrotec.Core.Web
{
    /// <summary>
    /// 当前请求
    /// </summary>
    public static class RequestHelper
    {
        /// <summary>
        /// 处理当前请求的处理程序或页面
        /// </summary>
        public static dynamic Current
        {
            // HttpContext.Current is null outside a request, so these members throw there.
            get { return HttpContext.Current.CurrentHandler; }
        }

        public static bool IsPost()
        {
            return HttpContext.Current.Request.HttpMethod == "POST";
        }

        public static NameValueCollection Form()
        {
            return HttpContext.Current.Request.Form;
        }

        public static string Form(string name)
        {
            return HttpContext.Current.Request.Form[name];
        }
    }
}
