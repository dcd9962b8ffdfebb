using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Entitys;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Security;
using System;
using System.ComponentModel.Composition;
using System.Data.Entity;
using System.Data.SqlClient;
using Lanrotec.Box.Data.FileService;
using Lanrotec.Box.Data;
using Lanrotec.FileConverters.Excel;
using Lanrotec.Box.Data.Entitys;
using Lanrotec.Box.Data.Repository;
using Lanrotec.Box.Core.Entitys.MyData;
using Lanrotec.FileConverters.Word;
using Lanrotec.Core.Config;
using Lanrotec.Core.Lang;
using Lanrotec.FileConverters.PPT;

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
