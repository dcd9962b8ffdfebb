/*
 * Ajax endpoints for zip packages kept in the Compression table. GetInfo returns the id, name,
 * size, progress and message of a package, either built from the request ids or looked up by
 * compId. Download sends a finished package as an attachment.
 */
namespace Lanrotec.Box.Services
{
    using Core;
    using Lanrotec.Core;
    using Lanrotec.Core.Ajax;
    using System.Linq;
    using System.Web;

    [UseDynamicMethodInvocation]
    public class CompressionService : CompressionServiceBase
    {
        [MethodInvocation]
        public static string Download(string compId)
        {
            using (var db = NewDB)
            {
                var comp = db.Compression.FirstOrDefault(c => c.Id == compId);
                if (comp == null)
                    throw new MessageException("#record not find");
                // Progress is a percentage, so any value below 100, such as 60, means the package
                // is not finished and the download is refused.
                if (comp.CompProgress < 100)
                    throw new MessageException("压缩未完成");
                // The download time is saved before the file is sent, so it is recorded even if
                // the transfer then fails.
                comp.LastDownTime = System.DateTime.Now;
                db.SaveChanges();
                var response = HttpContext.Current.Response;
                response.ContentType = "application/zip";
                // The package name is URL-path-encoded so that spaces and non-ASCII characters
                // survive in the header.
                response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlPathEncode(comp.PackageName));
                response.TransmitFile(comp.Path);
                // The method returns null because the response body is the transmitted file
                // itself.
                return null;
            }
        }

        /// <summary>
        /// 请求有 compId 时取该压缩包的进度，否则把 ids(空间文件与文件夹) 压缩为一个包
        /// </summary>
        [MethodInvocation]
        public static ActionResult GetInfo()
        {
            var compId = Request["compId"];
            Lanrotec.Box.Data.Compression comp;
            if (string.IsNullOrEmpty(compId))
                comp = Compression(IdArray);
            else
                using (var db = NewDB)
                    comp = db.Compression.FirstOrDefault(c => c.Id == compId);
            if (comp == null)
                throw new MessageException("#record not find");
            return ActionResult.Success(new { id = comp.Id, name = comp.PackageName, size = comp.Size, progress = comp.CompProgress, msg = comp.Msg });
        }
    }
}
