/*
 * Logout page: it ends the session, then redirects to the to parameter when it is local, else to
 * the referrer, else to the login page.
 */
namespace Lanrotec.Box.Portal.UserCenter
{
	using System;


	using Lanrotec.Core;
	using Lanrotec.Box.Core;
	using Lanrotec.Box.Portal.Services;

	public partial class Logout : PageBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			Session.Abandon();
            string to = Request["to"];
            if (!string.IsNullOrEmpty(to) && !IsLocalUrl(to))
                to = null;
            if (string.IsNullOrEmpty(to))
            {
                if (Request.UrlReferrer != null)
                    to = Request.UrlReferrer.ToString();
                else 
                    to = ResolveUrl(AccountState.LoginPage);
            }

            if (!string.IsNullOrEmpty(to))
                Response.Redirect(to);
		}

		private bool IsLocalUrl(string url)
		{
			string path = url.Trim();
			if (path.StartsWith("~/"))
				path = path.Substring(1);

			// Absolute URLs count as local only with http or https and the same host as the
			// request, compared without case.
			Uri uri;
			// Mono takes "/page" for an absolute file URI: a path from the root is local
			if (!path.StartsWith("/") && Uri.TryCreate(path, UriKind.Absolute, out uri))
				return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
					&& string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);

			string normalized = path.Replace('\\', '/');
			// Protocol-relative paths such as "//host/x", also reached through backslashes, point
			// off-site.
			if (normalized.StartsWith("//"))
				return false;
			// Only the part before the first slash, query or fragment is checked for a colon, so
			// "page.aspx?t=a:b" stays local while "x:y" does not.
			int end = normalized.IndexOfAny(new[] { '/', '?', '#' });
			string head = end < 0 ? normalized : normalized.Substring(0, end);
			return !head.Contains(":");
		}
	}
}
