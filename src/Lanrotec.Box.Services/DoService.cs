/*
 * Sends the current request on to an outside support page, either the issue list or the feedback
 * form, with this service's URL part appended as the query string.
 */
using System.Web;
using Lanrotec.Core;
using Lanrotec.Box.Core;

namespace Lanrotec.Box.Services
{
    public class DoService : ServiceBase
    {
        public static void Help()
        {
            var serPath = MyContext.GetServiceUrlPart();
            var url = "https://support.example/issues/list?" + serPath;
            System.Web.HttpContext.Current.Response.Redirect(url);
        }

        public static void Feedback()
        {
            var serPath = MyContext.GetServiceUrlPart();
            var url = "https://support.example/feedback?" + serPath;
            System.Web.HttpContext.Current.Response.Redirect(url);
        }
    }
}
