/*
 * Passes startup work as a callback to ApplicationModule.OnApplicationStart; that callback
 * initializes the base-center context with a fixed identifier.
 */
using Lanrotec.BaseCenter.Core;
using Lanrotec.Core;
using BaseContext = Lanrotec.BaseCenter.Core.MyContext;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace Lanrotec.BaseCenter.Web
{
    public class Global
    {
        public static void Application_Start()
        {
            ApplicationModule.OnApplicationStart(OnApplication_Start);
        }
        private static void OnApplication_Start()
        {
            // BaseContext aliases Lanrotec.BaseCenter.Core.MyContext.
            BaseContext.Init("{lanrotec-base}");
        }
    }
}
