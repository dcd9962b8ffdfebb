using System;
using System.IO;

namespace Lanrotec.Core
{
    /// <summary>
    /// 读取 ini 文件
    /// </summary>
    public class INIHelper
    {
        private readonly string path;

        public INIHelper(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// 读取 [section] 下 key 的值，没有时为空字符串
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            string current = null;
            // The whole file is read on every call. A missing file throws.
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                // Section names are trimmed and compared case-insensitively.
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).Trim();
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    // The split is at the first '=', so values may contain '='. The first matching
                    // key wins.
                    var i = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, i).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(i + 1).Trim();
                }
            }
            return "";
        }
    }
}
