/*
 * Settings page code-behind holding only its form field; load does nothing.
 */
using System;

namespace Lanrotec.Box.Portal.user
{
	using System.Web.UI;
	using System.Web.UI.HtmlControls;

	public partial class setting : Page
	{
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{

		}
	}
}
