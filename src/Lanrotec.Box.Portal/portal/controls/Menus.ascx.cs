/*
 * Menu user control on ControlBase with an empty load handler and no members of its own.
 */
using System.Web.UI.WebControls;

namespace Lanrotec.Box.Portal.portal.controls
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Data;

    public partial class Menus : ControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
