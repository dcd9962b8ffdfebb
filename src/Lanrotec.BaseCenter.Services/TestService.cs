/*
 * Declares a service with one action, TestUser, which returns null and touches no data.
 */
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Data;
using System.Web;
namespace Lanrotec.BaseCenter.Services
{
    public class TestService:ServiceBase
    {
        public static ActionResult TestUser()
        {
            return null;
        }
    }
}
