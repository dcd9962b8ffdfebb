/*
 * Serves a resized copy of a stored image: it checks access to the requested id, reads the target
 * size from the request, then passes the file's path and extension to the context's image cutter.
 */
using System;
using System.Web;

using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Web;
using Lanrotec.Box.Core;
using System.IO;
using Lanrotec.Box.Services;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 完成取得网盘文件服务的相应操作
    /// </summary>
    public partial class SpaceFileService : ServiceBase
    {

        /// <summary>
        /// 图片尺寸
        /// </summary>
        /// <returns></returns>
        public static ActionResult Thumb()
        {
            string id = IdNoEmpty;
            var file = FetchCodeService.CheckAuth(null, new string[] { id })[0];

            // A missing size defaults to 40x40. A single number such as "60" gives a 60x60 square,
            // while "80x50" gives width 80 and height 50. Non-numeric parts make int.Parse throw.
            string[] wi = (Request["size"] ?? "40x40").Split('x');// `40x40`
            int width = int.Parse(wi[0]);
            int height = 0;
            if (wi.Length == 1)
                height = width;
            else
                height = int.Parse(wi[1]);

            MyContext.ImageCutter.ProcessRequest(id, width, height, file.Path, Path.GetExtension(file.Name));

            return null;
        }
    }
}
