using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Security;
using System;
using System.ComponentModel.Composition;
using System.Data.Entity;
using System.Data.SqlClient;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 门户服务
    /// </summary>
    [Export(typeof(IService))]
    public class ServerService : ServiceBase
    {
        /// <summary>
        /// Only POST is accepted; the reply bundles version and build details for the API, file
        /// service and framework.
        /// </summary>
        [AjaxMethod(HttpMethod.Post)]
        public static ActionResult Info()
        {
            // An anonymous object, so the field names here become the keys callers read from the
            // serialized reply.
            object info = new
            {
                apiVersion = BaseConfig.ApiVersion,
                fileServiceVersion = FileSiteService.Version,
                frameworkVersion = Lanrotec.Core.AppEnvironment.FrameworkVersion,
                branchName = BaseConfig.BranchName,
                buildServer = BaseConfig.BuildServer
            };
            // Always marked successful.
            var result = new ActionResult(true, info);
            return result;
        }
    }
}
