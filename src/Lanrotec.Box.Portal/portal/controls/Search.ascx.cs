/*
 * Search box control whose caller sets which buttons show, the search key and an optional
 * placeholder; on load it picks a default placeholder matching the visible buttons.
 */
namespace Lanrotec.Box.Portal.portal.controls
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Lanrotec.Box.Portal.Services;
    using System.Data.Entity.Core.Objects;

    public partial class Search : ControlBase
    {
        public virtual bool ShowSearchButton { get; set; }

        public virtual bool ShowFetchButton { get; set; }

        public virtual string Placeholder { get; set; }

        public virtual string SearchKey { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // An explicitly set placeholder is kept; with neither button shown it stays null.
            if (Placeholder == null)
            {
                if (ShowSearchButton && ShowFetchButton)
                {
                    Placeholder = @"提取码、关键字、用户名、手机号";
                }
                else if (ShowSearchButton)
                {
                    Placeholder = @"请输入关键字、用户名、手机号";
                }
                else if (ShowFetchButton)
                {
                    Placeholder = @"请输入提取码";
                }
            }
        }
    }
}
