/*
 * Maps a cache key to a file path under CacheDir and refuses any key whose resolved path lands
 * outside that folder. The path is then used either as the target of a cut image or to test
 * whether a cached image already exists. Each public method checks the key in the same way before
 * it touches the disk.
 */
using System;
using System.IO;
using Lanrotec.Core.Drawing;
using Lanrotec.Core;


namespace Lanrotec.Box.Core.IO
{
    public class ImageCutter
    {
        private string _CacheDir;

        /// <summary>
        /// 缓存文件夹
        /// </summary>
        public virtual string CacheDir
        {
            get { return _CacheDir; }
            set { _CacheDir = value; }
        }

        /// <summary>
        /// 获取缓存文件路径
        /// </summary>
        public virtual string GetCacheFilePath(string cacheKey)
        {
            // The path is built by plain concatenation, so CacheDir must end with a separator.
            // With "C:\thumbs\" and key "12_100_80.jpg" the path is "C:\thumbs\12_100_80.jpg", but
            // "C:\thumbs" would give "C:\thumbs12_100_80.jpg", which fails the check below and
            // throws.
            string path = CacheDir + cacheKey;
            if (!IsInsideDir(CacheDir, path))
            {
                throw new ArgumentException("cacheKey");
            }
            return path;
        }

        private static bool IsInsideDir(string baseDir, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 剪切图片，输出到缓存文件夹
        /// </summary>
        public virtual void CutterImage(Cutter cutter, string cacheKey)
        {
            string cacheFilePath = GetCacheFilePath(cacheKey);
            var cut = cutter.Clone();
            cut.TargetFile = cacheFilePath;
            cut.Cut();
        }



        /// <summary>
        /// 请求缓存的图片
        /// </summary>
        public virtual void RequestCacheImage(string cacheKey, Action<string> notExistsCallback)
        {
            string cacheFilePath = GetCacheFilePath(cacheKey);
            // The callback runs only on a cache miss and receives the full cache path; creating
            // the file is left to it.
            if (!File.Exists(cacheFilePath))
            {
                notExistsCallback(cacheFilePath);
            }
        }
    }
}
