/*
 * Exposes two POST-only endpoints to the service host through the IService export; neither reads
 * input or touches storage, so RolesSpace always answers with an empty page of roles and
 * SetSpaceSize always answers success.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data.FileService;
using Lanrotec.Box.Core.Entitys;
using Lanrotec.Box.Data.Entitys;
using System.Data.SqlClient;

using Lanrotec.Box.Data.Repository;
using Lanrotec.Core.Config;
using Lanrotec.Box.Core;
using Lanrotec.FileConverters.Word;
using Lanrotec.FileConverters.PPT;
using Lanrotec.FileConverters.Excel;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core.Entitys.MyData;
using Lanrotec.Core.Security;
using Lanrotec.Core.Lang;
using System.Data.Common;
using Lanrotec.Box.Data.Access;
using System.Data.Entity;


namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 角色服务
    /// </summary>
    [Export(typeof(IService))]
    public class RoleService : ServiceBase
    {        
        [AjaxMethod(HttpMethod.Post)]
        public static PageResult RolesSpace()
        {
            // The page wraps a new empty list, so callers get zero rows rather than null.
            PageResult result = new PageResult(new List<Role>());
            return (result);
        }


        [AjaxMethod(HttpMethod.Post)]
        public static ActionResult SetSpaceSize()
        {
            // Success is reported unconditionally; no size is read or stored.
            ActionResult result = new ActionResult(true);
            return (result);
        }

    }
}
