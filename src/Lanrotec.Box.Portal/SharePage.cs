/*
 * Share page code-behind that only declares its meta, header, share content and footer controls;
 * loading adds no logic.
 */
namespace Lanrotec.Box.Portal
{
    using System;
    using System.Data.Entity.Core.Objects;
    using Lanrotec.Box.Data;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Portal.portal.controls;

	public class SharePage : PageBase
	{
        protected PageMeta meta;
        protected Header header;
        protected ShareContent share;
        protected Footer footer;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
	}
}
