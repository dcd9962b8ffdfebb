using System;
using System.Linq;
using System.IO;
using System.Web;
using System.Text.RegularExpressions;

namespace Lanrotec.Box.Core
{
    public abstract class BaseReader : IFileReander
    {
        private FileStream _FileStream;

        public abstract string ContentType { get; }

        public virtual bool CheckETag()
        {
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
                return null;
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
                return null;
            }
        }

        public virtual void CheckTempFile() { }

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
            if (filePath != null | fileStream != null || downloadUrl != null)
            {
                FileStream = fileStream;
                FilePath = filePath;
                DownloadUrl = downloadUrl;
            }
        }

        public abstract string ReadPage(int pageIndex, int pageSize);

        public static string StylePTTo1PX(string content)
        {
            content = Regex.Replace(content, @"margin(-left|-right)?:[\s0-9\.]+pt", new MatchEvaluator(d =>
            {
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
