/*
 * Subclasses RealAjaxService unchanged, adding only IRequiresSessionState so ASP.NET grants
 * read-write session access.
 */
using System.Web;
using System.Web.SessionState;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.BaseCenter.Services
{
    public class AjaxService : Lanrotec.BaseCenter.Core.RealAjaxService,IRequiresSessionState
    {
    }
}
