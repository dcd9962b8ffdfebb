/*
 * Builds a DownloadInfo from a handle flag and an optional url, filling only ForceText, FetchCode
 * and Name.
 */
using System;
using Lanrotec.Core;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core {
    public class DownloadInfo {
        public static DownloadInfo Get(string handleFlag, string url = null) {
            DownloadInfo info = new DownloadInfo();
            // A trailing "@" on the flag requests text output.
            info.ForceText = handleFlag.EndsWith("@");
            // "<at>" becomes "@" and the first five characters are dropped before the rest is
            // split into FetchCode and Name.
            url.Check(handleFlag).Replace("<at>", "@").Substring(5).TabSplit(o => {
                                                                        info.FetchCode = o;
            },
                                                                        o => info.Name = o);
            return info;
        }

        public string FetchCode;
        public string[] FileIds;
        public string Name;
        public bool ForceText;
        public string[] OriginalFileIds;
        public string CompressionId;
    }
}
