/*
 * Serves a resized image for a web request. It builds a cache key from the id, size and extension,
 * has ImageCutter create the cached file only when it is missing, and then writes that file to the
 * current HTTP response. The static constructor reads MyContext.PathManager, so PathManager must
 * be set before this type is first used.
 */
using System;
using System.IO;
using System.Web;
using Lanrotec.Core;
using Lanrotec.Core.Drawing;
using System.Web.SessionState;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core.IO
{
    public class ImageCutterHandler
    {
        static ImageCutter _Cutter;

        public static string OriginalDirUrl;
        public static string CacheDirUrl;

        static ImageCutterHandler()
        {
            _Cutter = new ImageCutter();
            _Cutter.CacheDir = MyContext.PathManager.ThumbDir;

            OriginalDirUrl = MyContext.PathManager.RootUrl;
            CacheDirUrl = _Cutter.CacheDir;
        }
        /// <summary>
        /// 处理请求IO/CutImage/{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}.jpg
        /// </summary>
        /// <param name="id">图片的编码，数据库id</param>
        /// <param name="maxWidth">图片的宽</param>
        /// <param name="maxHeight">图片的高</param>
        /// <param name="originalPath">原始图片的地址</param>
        /// <param name="extension">扩展名</param>
        public void ProcessRequest(string id, int maxWidth, int maxHeight, string originalPath, string extension)
        {
            // For id "12", 100, 80 and "jpg" the key is "12_100_80.jpg". The original path is not
            // part of the key, so a different source with the same id and size is served from the
            // existing cache file.
            var cacheKey = id + "_" + maxWidth + "_" + maxHeight + "." + extension;

            _Cutter.RequestCacheImage(cacheKey, cut =>
            {
                var rootDir = MyContext.PathManager.RootDir;
                // 存储中的文件(File.Path)是完整路径，其它的相对于 RootDir
                var sourceFile = Path.IsPathRooted(originalPath) ? originalPath : rootDir + originalPath;
                // Refuses relative source paths that resolve outside RootDir, for example through "..".
                if (!Path.IsPathRooted(originalPath) && !IsInsideDir(rootDir, sourceFile))
                {
                    throw new ArgumentException("originalPath");
                }

                var c = new Cutter();
                c.SourceFile = sourceFile;
                c.ResizeType = Lanrotec.Core.Drawing.ResizeType.Max;
                c.Width = maxWidth;
                c.Height = maxHeight;

                _Cutter.CutterImage(c, cacheKey);
            });

            // 缩略图写到当前请求的回复中
            var response = HttpContext.Current.Response;
            // The MIME type follows the key's extension; for example "jpg" gives image/jpeg.
            response.ContentType = MimeMapping.GetMimeMapping(cacheKey);
            response.WriteFile(_Cutter.GetCacheFilePath(cacheKey));
        }

        private static bool IsInsideDir(string baseDir, string path)
        {
            // Exactly one separator is appended to the trimmed base, so a sibling such as
            // "C:\site2\a" does not count as inside "C:\site". A null or empty base resolves to
            // the current directory, and the comparison ignores case.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
