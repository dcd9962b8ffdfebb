/*
 * Serves file previews. Each request carries an extraction code and a file id. GetReader checks
 * the code through FetchCodeService, picks a reader type by the file's lowercase extension, and
 * initialises the reader with the file path and a preview directory named by the stored file id.
 * With a file parameter, the handler sends that page file from the reader's save path; otherwise
 * it writes the JSON that ReadPage returns for page and size. GetOpenUrl builds the address that
 * GetInitInfo hands to the client, and MessageException failures become a failed ActionResult
 * written as JSON.
 */
using System.Web;
using System.Web.SessionState;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using System;
using System.IO;
using System.Linq;

namespace Lanrotec.Box.Services
{
    public class OpenService : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        /// <summary>
        /// Open.ashx?code=提取码&amp;id=文件编号：page/size 给出页时返回读取器的 JSON；file 给出读取器写出的页文件名时返回该文件
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            Lanrotec.Box.Core.MyContext.Check();
            var request = context.Request;
            var response = context.Response;
            try
            {
                var open = GetReader(request["code"], request["id"]);
                var pageFile = request["file"];
                if (!string.IsNullOrEmpty(pageFile))
                {
                    var path = Path.Combine(open.Item1.SavePath, pageFile);
                    // pageFile goes through BaseReader.SafeCheckPath before the combined path is
                    // checked on disk or sent.
                    BaseReader.SafeCheckPath(pageFile);
                    if (!System.IO.File.Exists(path)) To404();
                    // The MIME type is taken from the page file's own extension, not from the
                    // original file's.
                    response.ContentType = FileType.GetFileMime(Path.GetExtension(path));
                    response.TransmitFile(path);
                    return;
                }
                int page, size;
                // A missing or non-numeric page or size parses as 0, and that 0 is what ReadPage
                // receives.
                int.TryParse(request["page"], out page);
                int.TryParse(request["size"], out size);
                response.ContentType = "application/json";
                response.Write(open.Item1.ReadPage(page, size));
            }
            catch (MessageException error)
            {
                response.ContentType = "application/json";
                response.Write(JsonHelper.ToString(ActionResult.Faild(error.Message)));
            }
        }

        /// <summary>
        /// 按提取码取得文件，按扩展名取得读取器，输出放在数据目录 preview/{存储文件编号} 下；没有读取器时抛出
        /// </summary>
        private static Tuple<BaseReader, SpaceFileInfo> GetReader(string code, string id)
        {
            if (string.IsNullOrEmpty(id)) throw new MessageException("文件未找到。");
            // A null code becomes empty and trailing '~' characters are removed. First takes the
            // one file for the single requested id.
            var file = FetchCodeService.CheckAuth((code ?? "").TrimEnd('~'), new[] { id }).First();
            Type readerType;
            // The key is the extension with its dot, lowercased: "Report.PDF" gives ".pdf", and a
            // null name is treated as empty.
            if (!Lanrotec.Box.Core.MyContext.ReaderTypes.TryGetValue(Path.GetExtension(file.Name ?? "").ToLower(), out readerType))
                throw new MessageException("暂不支持该类型文件的预览：" + file.Name);
            var reader = (BaseReader)Activator.CreateInstance(readerType);
            // Output goes under preview/{FileId}, so entries sharing a stored FileId share one
            // preview directory.
            reader.Init(file.Path, Path.Combine(Lanrotec.Box.Core.MyContext.MyIOHelper.GetFilePath("preview"), file.FileId));
            return Tuple.Create(reader, file);
        }

        public bool IsReusable
        {
            get
            {
                // Returning true lets ASP.NET reuse one instance across requests; the handler keeps
                // no per-request state in fields.
                return true;
            }
        }

        public static void To404()
        {
            DownloadService.To404();
        }

        /// <summary>
        /// The params form lets callers pass zero or more ids. 打开地址为设置 Box.Services/OpenFileUrl 加上提取码与文件编号；
        /// isAbs 时以 MyContext.ExternalUrl 开头（给站外的程序取文件用）
        /// </summary>
        public static string GetOpenUrl(bool isAbs, string code, params string[] ids)
        {
            // The ids are joined with commas before encoding; for example, code "ab" with ids "1"
            // and "2" gives "?code=ab&id=1%2c2" after the resolved base address.
            var url = string.Format("{0}?code={1}&id={2}", WebUtils.ResolveUrl(ApplicationContext.Configuration.GetSetting("Box.Services", "OpenFileUrl")), HttpUtility.UrlEncode(code), HttpUtility.UrlEncode(string.Join(",", ids)));
            // A trailing slash on ExternalUrl is removed before the relative address is appended.
            return isAbs ? Lanrotec.Box.Core.MyContext.ExternalUrl.TrimEnd('/') + url : url;
        }

        /// <summary>
        /// 预览前的信息：文件名、大小、页的读取地址；没有读取器的类型返回失败
        /// </summary>
        public static ActionResult GetInitInfo()
        {
            var request = HttpContext.Current.Request;
            try
            {
                // Building the reader here makes an unsupported type fail before the client
                // requests any page.
                var open = GetReader(request["code"], request["id"]);
                return ActionResult.Success(new
                {
                    name = open.Item2.Name,
                    size = open.Item2.Size,
                    contentType = open.Item1.ContentType,
                    url = GetOpenUrl(false, request["code"], request["id"])
                });
            }
            catch (MessageException error)
            {
                return ActionResult.Faild(error.Message);
            }
        }
    }
}
