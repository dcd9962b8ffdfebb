/*
 * Adds IRequiresSessionState to RealAjaxService so its dispatched calls get session access.
 */
using System.Web;
using System.Web.SessionState;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using System.Runtime.CompilerServices;

namespace Lanrotec.Box.Services
{
    public class AjaxSService : RealAjaxService,IRequiresSessionState
    {
    }
}
