using System.IO;
using System.Web.Hosting;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 预览输出的路径与地址
    /// </summary>
    public static class FileConvertHelper
    {
        /// <summary>
        /// 站点目录下的物理路径对应的地址；不在站点目录下（或不在站点中运行）时为 null
        /// </summary>
        public static string getMapUrl(string physicalPath)
        {
            var root = HostingEnvironment.ApplicationPhysicalPath;
            var path = Path.GetFullPath(physicalPath).TrimEnd('/', '\\');
            // The prefix test is case-sensitive. Example: root "C:\site\" with virtual path "/"
            // maps "C:\site\out\a.html" to "/out/a.html".
            if (root == null || !path.StartsWith(root))
                return null;
            return HostingEnvironment.ApplicationVirtualPath.TrimEnd('/') + "/" + path.Substring(root.Length).Replace('\\', '/');
        }
    }
}
