/*
 * Thin Ajax wrappers over UnCompressionServiceBase. One starts extracting a zip from the request's
 * id, toId and password; the other reads that job's state by id. Each flattens the job into an
 * anonymous success object.
 */
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using System.Data.SqlClient;
using Lanrotec.Core.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Data.Common;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 文件解压缩
    /// </summary>
    public class UnCompressionService : Lanrotec.Box.Core.UnCompressionServiceBase
    {

        /// <summary>
        /// 获取文件数据包
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetUnCompressionInfo()
        {
           // Looks up the extraction state stored for this file id.
           var un = GetUnCompression(Request["id"]);
           return Lanrotec.Core.Ajax.ActionResult.Success(new { id = un.FileId, toId = un.ToPath, size = un.UnCompressionSize, progress = un.UnCompressionProgress, msg = un.Msg });
        }


        /// <summary>
        /// 文件解压缩（zip）返回解压结果
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult UnCompression()
        {
            // id 为空间中的 zip 文件，toId 为解压到的文件夹；解压在后台进行，进度由 GetUnCompressionInfo 取
            var un = UnCompression(Request["id"], Request["toId"], Request["password"]);
            // This reports CompressionSize, whereas GetUnCompressionInfo reports
            // UnCompressionSize.
            return Lanrotec.Core.Ajax.ActionResult.Success(new { id = un.FileId, toId = un.ToPath, size = un.CompressionSize, progress = un.UnCompressionProgress });
        }


    }
}
