/*
 * Exposes RealAjaxService as two handlers: AjaxService with writable session state, and
 * AjaxRService with read-only session access.
 */
using Lanrotec.Core.Ajax;
using System.Web.SessionState;
using System.Web;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;

namespace Lanrotec.Box.Services
{
    public class AjaxService : RealAjaxService, IRequiresSessionState
    {
        
    }

    public class AjaxRService : RealAjaxService, IReadOnlySessionState, IRequiresSessionState
    {
    }
}
