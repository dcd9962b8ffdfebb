using Lanrotec.BaseCenter.Data;
using System.Data.Entity;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Data.Tools;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Utility;
using Lanrotec.Core.Data;
using System.Data.Entity.Core.Objects.SqlClient;
namespace Lanrotec.BaseCenter.Services
{
    public class TestService : ServiceBase
    {
        /// <summary>
        /// Always returns null, so callers must handle a null ActionResult from this action.
        /// </summary>
        public static ActionResult TestUser()
        {
            return null;
        }

    }
}
