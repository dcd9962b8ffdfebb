/*
 * Redirect holder page whose target is the whole URL-decoded query string, as built by
 * PageBase.UserSettingUrl.
 */
namespace Lanrotec.Box.Portal
{
    using System;
    using Lanrotec.Box.Core;
    using System.Web.UI.HtmlControls;
    using Lanrotec.Box.Core.Configuration;
    using System.Web;
    using Lanrotec.Core;
    using Lanrotec.Box.Portal.Services;
    using System.Web.Routing;
using Lanrotec.Box.Portal.portal.controls;

    public partial class To : PageBase
    {
        protected HtmlHead Head1;
        protected PageMeta meta;
        protected Header header;
        protected Footer footer;

        public virtual string ToUrl
        {
            get
            {
                // Query includes the leading question mark, which Substring(1) drops; with no
                // query the page falls back to about:blank.
                string query = Request.Url.Query;
                if (string.IsNullOrEmpty(query))
                    return "about:blank";

                return Server.UrlDecode(query.Substring(1));
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
