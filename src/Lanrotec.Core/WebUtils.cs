/*
 * Static helpers for the current ASP.NET request: the client address, the scheme-and-host prefix,
 * the response object and conversion of relative URLs. The static constructor reads the
 * application's virtual root once into appPath. NormalizeUrl puts that root in front of relative
 * and "~/" URLs, and MapPath, ResolveClientUrl and ResolveUrl all go through it. Members that read
 * HttpContext.Current need a request in progress.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Management;
using System.Web;
using System.Web.Caching;
using System.Drawing.Imaging;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Lanrotec.Core
{
    public class WebUtils
    {

        public static string RequestIP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // 经代理转发时取第一个客户端地址
                var request = HttpContext.Current.Request;
                // The header may list several comma-separated addresses, with the client first and
                // each proxy after it. Only the first entry is kept, trimmed of spaces. An empty
                // or missing header falls back to UserHostAddress.
                var forwarded = request.Headers["X-Forwarded-For"];
                return string.IsNullOrEmpty(forwarded) ? request.UserHostAddress : forwarded.Split(',')[0].Trim();
            }
        }

        
		/// <summary>
		/// 当前请求的协议与主机，如 http://127.0.0.1:8080
		/// </summary>
		public static string HostUrl
		{
			// GetLeftPart with Authority keeps the scheme, host and port and drops the path and
			// query, so a request for /app/page.aspx?id=1 yields only that prefix.
			get { return HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority); }
		}

		public static HttpResponse Response
		{
			get { return HttpContext.Current.Response; }
		}

		public static bool ClientIsWindows32
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckETag(string eTag, bool endResponse)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string AddUrlParameter(string url, string name, string value)
        {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string AddUrlParameter(string url, string nameAndValue)
        {
            return default(string);
        }
        /// <summary>
        /// Always ends in exactly one slash, so NormalizeUrl can append a path straight after it.
        /// </summary>
        private static string appPath;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string MapPath(string url)
        {
            // The hosting environment turns the normalized virtual path into a physical path on
            // the server.
            return System.Web.Hosting.HostingEnvironment.MapPath(NormalizeUrl(url));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string ResolveClientUrl(string url)
        {
            // Gives the same result as ResolveUrl: the normalized URL with no further change.
            return NormalizeUrl(url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string ResolveUrl(string url)
        {
            return NormalizeUrl(url);
        }

        /// <summary>
        /// A null url throws NullReferenceException at the first StartsWith call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private static string NormalizeUrl(string url)
        {
            // "~/x" 与相对的 "x" 都从应用根起；以 "/" 开头或带协议的地址不变
            if (url.StartsWith("~/")) return appPath + url.Substring(2);
            // The leading "/" test also covers "//host" forms, and "://" matches an absolute URL
            // of any scheme.
            if (url.StartsWith("/") || url.Contains("://")) return url;
            // With appPath "/app/", both "~/img/a.png" and "img/a.png" become "/app/img/a.png".
            return appPath + url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void AlertInAjaxOrPage(string msg)
        {
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExecJSInAjaxOrPage(string js, bool block)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void ForbidRepeatSubmit()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static T BindingFromRequestForm<T>()
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static T BindingFromRequestForm<T>(T obj)
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static T BindingFromRequest<T>()
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static T BindingFromRequest<T>(T obj)
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static object BindingFromRequestForm(Type type, object obj, bool onlyForm = false)
        {
            return default(object);
        }

        static WebUtils()
        {
			// The virtual path is "/" for a root application and "/app" otherwise. Trimming it and
			// then appending a slash gives "/" or "/app/", never a doubled slash.
			appPath = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + '/';
        }

    }
}
