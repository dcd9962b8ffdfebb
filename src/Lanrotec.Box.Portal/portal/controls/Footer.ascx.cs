/*
 * Footer user control on ControlBase whose empty Page_Load handler adds no behavior.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Lanrotec.Box.Core;
using Lanrotec.Box.Portal.Services;

namespace Lanrotec.Box.Portal.portal.controls
{
    public class Footer : ControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
