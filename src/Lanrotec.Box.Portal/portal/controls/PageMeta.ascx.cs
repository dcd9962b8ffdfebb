/*
 * User control whose empty Page_Load handler adds no behavior on page load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Lanrotec.Box.Portal.portal.controls
{
    public class PageMeta : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
