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
           // Currently returns null to the caller; no archive information is produced.
           return null;
        }


        /// <summary>
        /// 文件解压缩（zip）返回解压结果
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult UnCompression()
        {
            
            // Currently returns null without unpacking anything, so callers must handle a null
            // result.
            return null;
        }


    }
}
