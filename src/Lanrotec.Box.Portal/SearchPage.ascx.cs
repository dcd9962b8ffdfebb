/*
 * Search results page: on load it passes the trimmed key request value to the search box control.
 */
namespace Lanrotec.Box.Portal
{
    using System;
    using System.Web.UI.HtmlControls;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Portal.portal.controls;

    public partial class SearchPage : PageBase
    {
        protected HtmlHead Head1;
        protected PageMeta meta;
        protected Header header;
        protected Search search;
        protected SearchContent searchContent;
        protected Footer footer;

        public virtual string SearchKey
        {
            get
            {
                // A missing key yields an empty string rather than null, and surrounding spaces
                // are removed.
                return (Request["key"] ?? string.Empty).Trim();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            search.SearchKey = SearchKey;
        }
    }
}
