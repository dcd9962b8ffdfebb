using System;
using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace Lanrotec.Core.IO
{
    /// <summary>
    /// 程序数据目录下的文件与目录操作
    /// </summary>
    public class IOHelper
    {
        public enum STYLE
        {
            Data,
            Config
        }

        /// <summary>
        /// 允许的图片扩展名
        /// </summary>
        public string ImageExtensions = ".jpg,.jpeg,.png,.gif,.bmp";

        /// <summary>
        /// 数据根目录，默认为站点的 App_Data
        /// </summary>
        public string Root { get; private set; }

        public IOHelper() : this(null)
        {
        }

        public IOHelper(string root)
        {
            // HostingEnvironment.MapPath gives null outside a hosted site, so the path falls back
            // to App_Data under the application base directory.
            Root = root ?? HostingEnvironment.MapPath("~/App_Data") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
        }

        /// <summary>
        /// 建立数据根目录
        /// </summary>
        public void ApplicationInit()
        {
            CheckDir(Root, true);
        }

        /// <summary>
        /// 数据根目录下的路径
        /// </summary>
        public string GetFilePath(string name, STYLE style = STYLE.Data)
        {
            return Path.Combine(Root, name);
        }

        public bool CheckDir(string path, bool create)
        {
            if (Directory.Exists(path)) return true;
            if (create) Directory.CreateDirectory(path);
            // The result is whether the directory exists afterwards. It is false only when it is
            // missing and create is false.
            return create;
        }

        public void DeleteDir(string path, bool recursive)
        {
            // A missing directory is not an error.
            if (Directory.Exists(path)) Directory.Delete(path, recursive);
        }

        /// <summary>
        /// 文件扩展名不在允许的列表中时抛出异常
        /// </summary>
        public void CheckExtension(string fileName, string[] extensions, string title, string message)
        {
            var ext = Path.GetExtension(fileName ?? "");
            // Each entry is trimmed and compared with the dot, ignoring case, so ".JPG" matches
            // ".jpg". A name without an extension yields "" and fails.
            if (!extensions.Any(e => string.Equals(e.Trim(), ext, StringComparison.OrdinalIgnoreCase)))
                throw new MessageException(message ?? title + "只能是" + string.Join(",", extensions) + "格式的文件");
        }
    }

    /// <summary>
    /// 附件根目录的路径与地址
    /// </summary>
    public class PathManage
    {
        protected IOHelper Helper { get; private set; }

        /// <summary>
        /// 根目录的物理路径，以 / 结束
        /// </summary>
        public string Root { get; private set; }

        public string RootDir
        {
            get { return Root; }
        }

        /// <summary>
        /// 根目录的地址，以 / 结束
        /// </summary>
        public string RootUrl { get; private set; }

        public long FileMaxSize { get; private set; }

        public PathManage(IOHelper helper, string rootPath, long fileMaxSize)
        {
            Helper = helper;
            FileMaxSize = fileMaxSize;
            // Trailing slashes collapse to one: "~/upload\" becomes "~/upload/".
            var url = rootPath.TrimEnd('/', '\\') + "/";
            // Only absolute URLs, root-relative paths and ~ paths get a URL. Anything else is
            // taken as a physical path, and RootUrl stays null.
            RootUrl = url.Contains("://") || url.StartsWith("/") || url.StartsWith("~") ? WebUtils.ResolveUrl(url) : null;
            Root = (RootUrl != null ? WebUtils.MapPath(url) : url).TrimEnd('/', '\\') + "/";
            // The root directory is created when the object is built.
            helper.CheckDir(Root, true);
        }

        /// <summary>
        /// 当前附件库编号，只有一个根目录时为 0
        /// </summary>
        public string GetCurrentAttLibId()
        {
            return "0";
        }

        /// <summary>
        /// 保存上传的文件到根目录下的相对路径
        /// </summary>
        public string UploadFile(System.Web.HttpPostedFile file, string relativePath, string[] extensions, long? maxSize)
        {
            // maxSize, when given, replaces FileMaxSize. The message uses integer KB: 2000000
            // bytes shows as 1953KB.
            if (file.ContentLength > (maxSize ?? FileMaxSize))
                throw new MessageException("文件不能超过" + (maxSize ?? FileMaxSize) / 1024 + "KB");
            // null extensions skips the extension check.
            if (extensions != null) Helper.CheckExtension(file.FileName, extensions, "文件", null);
            var path = Path.Combine(Root, relativePath);
            // The subdirectory must exist before SaveAs.
            Helper.CheckDir(Path.GetDirectoryName(path), true);
            file.SaveAs(path);
            return path;
        }

        public string GetAbsoluteUrl(string relativePath)
        {
            // Leading slashes are dropped to avoid "//". With a null RootUrl only the relative
            // path is returned.
            return RootUrl + relativePath.TrimStart('/');
        }
    }
}
