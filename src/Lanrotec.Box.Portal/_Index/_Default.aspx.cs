/*
 * Portal index page code-behind that declares its meta, header, index content and footer controls
 * and has no load logic.
 */
namespace Lanrotec.Box.Portal._Index
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Core;
    using Lanrotec.Box.Portal.portal.controls;

	public partial class _Default : PageBase 
	{
        protected PageMeta meta;
        protected Header header;
        protected IndexContent indexContent;
        protected Footer footer;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
