/*
 * Provides the shared base for readers whose subclasses turn one source file into pages through
 * ReadPage and fill the protected result. Init must run first: it records where the source comes
 * from (a local path, an open FileStream or a download URL), prepares the output folder and
 * derives PhysicFilePath and the file name. A URL-only source is then fetched into that folder by
 * CheckTempFile and deleted afterwards by RemoveTempFile. The static helpers read and write whole
 * files, reject paths with parent-directory segments and turn pt margins in style text into
 * percentages.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;

namespace Lanrotec.Box.Core
{
    public abstract class BaseReader : IFileReander
    {
        private FileStream _FileStream;

        public abstract string ContentType { get; }

        /// <summary>
        /// 阅读器填写的结果
        /// </summary>
        protected LanrotecFile result = new LanrotecFile();

        /// <summary>
        /// 源文件的本地路径
        /// </summary>
        public virtual string PhysicFilePath { get; protected set; }

        /// <summary>
        /// 输出目录（TempDir，以 / 结束），页面文件写在这里
        /// </summary>
        public virtual string SavePath { get; protected set; }

        /// <summary>
        /// 请求的 If-None-Match 与源文件的 ETag 相同时返回 false（客户端已有此版本），否则写出 ETag 并返回 true
        /// </summary>
        public virtual bool CheckETag()
        {
            // The tag is the UTC last-write time in ticks, as lowercase hex inside double quotes;
            // 500 ticks gives "1f4" in quotes. Any write to the source changes it.
            var etag = "\"" + File.GetLastWriteTimeUtc(PhysicFilePath).Ticks.ToString("x") + "\"";
            var context = HttpContext.Current;
            // Without an HttpContext nothing is compared and no header is added, so the result is
            // true.
            if (context != null && context.Request.Headers["If-None-Match"] == etag)
                return false;
            if (context != null)
                context.Response.AppendHeader("ETag", etag);
            return true;
        }

        public virtual string FilePath
        {
            get;
            protected set;
        }

        public virtual string TempDir
        {
            get;
            protected set;
        }

        public virtual string TempUrl
        {
            get
            {
                return FileConvertHelper.getMapUrl(SavePath);
            }
        }

        public virtual string DownloadUrl
        {
            get;
            protected set;
        }

        public virtual string DownloadContent
        {
            get
            {
                return DownloadUrl == null ? null : new WebClient().DownloadString(DownloadUrl);
            }
        }

        /// <summary>
        /// 只给了下载地址时，把源文件下载到输出目录作临时文件
        /// </summary>
        public virtual void CheckTempFile()
        {
            // SavePath comes from Init's tempPath. Without it, the downloaded file is saved under
            // its bare file name, relative to the working directory.
            if (PhysicFilePath != null || DownloadUrl == null)
                return;
            // Uri.LocalPath leaves out the query, so a URL path ending in /a/report.docx?x=1 gives
            // report.docx under SavePath.
            PhysicFilePath = SavePath + Path.GetFileName(new Uri(DownloadUrl).LocalPath);
            WriteAllByte(PhysicFilePath, new WebClient().DownloadData(DownloadUrl));
        }

        /// <summary>
        /// 删除 CheckTempFile 下载的临时源文件
        /// </summary>
        public void RemoveTempFile()
        {
            // Deletes only when Init got neither a path nor a stream, which is the case where
            // CheckTempFile fills PhysicFilePath.
            if (FilePath == null && FileStream == null && File.Exists(PhysicFilePath))
                File.Delete(PhysicFilePath);
        }

        public static byte[] ReadAllByte(string path)
        {
            return File.ReadAllBytes(path);
        }

        public static void WriteAllByte(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// 路径含 ".." 这类跳出目录的片段时抛出异常
        /// </summary>
        public static void SafeCheckPath(string path)
        {
            // Backslashes become slashes before splitting, so "a\..\b" throws like "a/../b". A
            // segment must equal ".." exactly, so "a..b" passes. Null throws too.
            if (path == null || path.Replace('\\', '/').Split('/').Contains(".."))
                throw new UnauthorizedAccessException(path);
        }

        public virtual FileStream FileStream
        {
            get
            {
                return _FileStream;
            }
            set
            {
                _FileStream = value;
            }
        }

        public virtual void Init(string filePath = null, string tempPath = null, string downloadUrl = null, FileStream fileStream = null)
        {
            // When all three sources are null, the earlier FilePath, FileStream and DownloadUrl
            // are kept, but PhysicFilePath below is still recomputed from the arguments.
            if (filePath != null | fileStream != null || downloadUrl != null)
            {
                FileStream = fileStream;
                FilePath = filePath;
                DownloadUrl = downloadUrl;
            }
            TempDir = tempPath;
            if (tempPath != null)
                Directory.CreateDirectory(SavePath = tempPath.TrimEnd('/', '\\') + "/");
            PhysicFilePath = filePath ?? (fileStream != null ? fileStream.Name : null);
            result.Filename = Path.GetFileName(PhysicFilePath ?? DownloadUrl);
        }

        public abstract string ReadPage(int pageIndex, int pageSize);

        public static string StylePTToPercent(string content)
        {
            content = Regex.Replace(content, @"margin(-left|-right)?:[\s0-9\.]+pt", new MatchEvaluator(d =>
            {
                // "margin-left:24pt" yields "24", 24 / 12 = 2, giving "margin-left:2%". "margin:12
                // 24pt" becomes "margin:1% 2%".
                var values = d.Value.Split(':')[1].Trim().Trim('p', 't').Split(' ');
                var items = values.Select(o =>
                {
                    var ss = o.Trim().Trim('p', 't').Trim();
                    if (ss.Length == 0)
                        return o;
                    else
                    {
                        var pac = double.Parse(ss) / 12;
                        return pac + "%";
                    }

                });
                return d.Value.Split(':')[0] + ":" + String.Join(" ", items.ToArray());
            }));
            return content;
        }
    }
}
