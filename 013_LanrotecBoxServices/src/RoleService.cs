using System.Collections.Generic;
using System.ComponentModel.Composition;
using Lanrotec.Core.Ajax;
using System.Data.SqlClient;

using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Security;
using System.Data.Common;
using System.Data.Entity;


namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 角色服务
    /// </summary>
    [Export(typeof(IService))]
    public class RoleService : ServiceBase
    {        
        /// <summary>
        /// Exported as IService through MEF, so callers reach these static methods only over POST.
        /// As shown, this always returns a page wrapping a new empty Role list.
        /// </summary>
        [AjaxMethod(HttpMethod.Post)]
        public static PageResult RolesSpace()
        {
            PageResult result = new PageResult(new List<Role>());
            return (result);
        }


        /// <summary>
        /// As shown, this reads no input and always reports success without changing any role's
        /// space.
        /// </summary>
        [AjaxMethod(HttpMethod.Post)]
        public static ActionResult SetSpaceSize()
        {
            ActionResult result = new ActionResult(true);
            return (result);
        }

    }
}
