/*
 * Page showing one user's public shares; it only declares its head, meta, header, search, user
 * share and footer controls and adds no load logic.
 */
namespace Lanrotec.Box.Portal
{
    using System;
    using System.Web.UI.HtmlControls;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Portal.portal.controls;

    public partial class UserShare : PageBase
    {
        protected HtmlHead Head1;
        protected PageMeta meta;
        protected Header header;
        protected Search search;
        protected UserShareHome userHome;
        protected Footer footer;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
