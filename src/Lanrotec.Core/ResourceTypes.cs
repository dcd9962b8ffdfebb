/*
 * Kinds of web resource; CSS is set to 1, and JS, given no value, follows as 2.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Compilation;

namespace Lanrotec.Core
{
    public enum ResourceTypes
	{
        CSS = 1,
        JS
    }
}
