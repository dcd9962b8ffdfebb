using System;
using System.Web;
using System.Web.SessionState;
using Lanrotec.Core;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI;
using Lanrotec.Core.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Configuration;
using EntityFramework.Extensions;
using System.Data.SqlClient;
using System.IO;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 临时下载：cm 为 提取码,加密的文件编号,加密的文件名；提取码须给出这个文件，否则转到 404 页
    /// </summary>
    public class DownloadService : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(System.Web.HttpContext context)
        {
            MyContext.Check();
            SpaceFileInfo file;
            string name;
            try
            {
                var cm = context.Request["cm"].Split(',');
                var id = ApplicationContext.Encryption.DecryptFromUnicode(cm[1]);
                name = HttpUtility.UrlDecode(ApplicationContext.Encryption.DecryptFromUnicode(cm[2]));
                file = FetchCodeService.CheckAuth(cm[0], new[] { ExString.TrimEnd(id, IdSuffix.SpaceFile) })[0];
            }
            catch (Exception e)
            {
                Logger.Info("下载失败：" + e.Message);
                To404();
                return;
            }
            if (string.IsNullOrEmpty(name))
                name = file.Name;
            LogServiceBase.AddLog(DataTypes.SpaceFile, file.SpaceFileId, ActionTypes.FileDownload, AccountState.CurrentUserId ?? file.UserId, name, file.Size);
            var response = context.Response;
            response.ContentType = FileType.GetFileMime(Path.GetExtension(name));
            response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlPathEncode(name));
            response.TransmitFile(file.Path);
        }

        static string GetTempDownloadUrl(string code)
        {

            if (string.IsNullOrEmpty(code))
                return null;
            var url = Lanrotec.Core.ApplicationContext.Configuration.GetSetting("Box.Services", "DownloadTempFileUrl");
            url = url.TrimEnd('/');
            url = string.Format("{0}?cm={1}", url, code);
            return url;
        }
        public bool IsReusable
        {
            get
            {
                // The handler keeps no per-request state, so ASP.NET may reuse one instance across
                // requests.
                return true;
            }
        }
        /// <summary>
        /// 跳转页面
        /// </summary>
        public static void To404()
        {
            string url = ApplicationContext.Configuration.GetSetting("Box.Services", "NotFound404Url");
            System.Web.HttpContext.Current.Response.Redirect(url);
        }

        /// <summary>
        /// 获取临时下载连接
        /// </summary>
        /// <param name="name">下载文件名称在下载的时候会被浏览器识别并且设置好</param>
        /// <param name="id">文件id</param>
        /// <param name="code">下载类型</param>
        /// <returns></returns>
        public static string GetDownloadUrl(string code, string id, string name = null)
        {
            // Returns null rather than a link when either the type code or the file id is missing;
            // the name is optional.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Builds "<encrypted id>,<encrypted url-encoded name>"; a missing name is encrypted as
            // an empty string, so the sign always has two parts.
            string sign = string.Join("", ApplicationContext.Encryption.EncryptToUnicode(id.ToString()), ",", ApplicationContext.Encryption.EncryptToUnicode((name ?? string.Empty).UrlEncode()));
            // The cm value joins code and sign with commas, giving three comma-separated parts in
            // the order code, id, name.
            return GetTempDownloadUrl(string.Join(",", code, sign));
        }

#if BASECENTER_APP // 由 BaseCenter 应用的打开地址下载：要 BaseCenter 的应用服务（DecodeQuery、AppFileServiceBase），本程序中没有，不编译
        /// <summary>
        /// 获取临时下载连接 基于code的下载
        /// </summary>
        /// <param name="openUrl"></param>
        /// <returns></returns>
        public static string GetDownloadUrl(string openUrl)
        {
            var bc = new Lanrotec.Core.BaseCenter.BaseCenterService();
            var result = bc.DecodeQuery(openUrl);
            // Only a decode result with Returns equal to 1 is used, and only its first entry; any
            // other outcome gives null.
            if (result != null && result.Data.Returns == 1)
            {
                string openId = result.Data.Result[0].OpenId;
                string spaceId = result.Data.Result[0].SpaceObjectId;
                string openName = result.Data.Result[0].OpenName;
                string code = Core.AppFileServiceBase.GetOpenType(openId);
                // Only app files and app file packages get a download link; other open types fall
                // through to null.
                if (code == OpenResourceType.AppFile || code == OpenResourceType.AppFilePackage)
                {
                    return GetDownloadUrl(code, spaceId, openName);
                }
            }
            return null;
        }
#endif
    }
}
