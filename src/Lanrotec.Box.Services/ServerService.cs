using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Security;
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 门户服务
    /// </summary>
    public class ServerService : ServiceBase
    {
        /// <summary>
        /// Only POST is accepted; the reply bundles the versions of the program, the file services
        /// and the framework.
        /// </summary>
        [AjaxMethod(HttpMethod.Post)]
        public static ActionResult Info()
        {
            // An anonymous object, so the field names here become the keys callers read from the
            // serialized reply.
            object info = new
            {
                apiVersion = MyContext.LicManager.Version,
                fileServiceVersion = typeof(FileService).Assembly.GetName().Version.ToString(),
                frameworkVersion = Environment.Version.ToString()
            };
            // Always marked successful.
            return new ActionResult(true, info);
        }
    }
}
