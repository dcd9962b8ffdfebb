/*
 * Defines string keys for a file's extra information (tags, summary, open and directory-upload
 * messages) and for its linkable entries: the space path and the share link.
 */
using Lanrotec.Box;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Core
{
    public static class FileExKey
    {
        public const string Tags = "Tags";
        public const string Summary = "Summary";
        public const string OpenMessage = "OpenMessage";
        public const string DirUploadMessage = "DirUploadMessage";
    }

    /// <summary>
    /// 文件的链接类的附属信息：所在空间的路径，分享的链接
    /// </summary>
    public static class LinkableTypes
    {
        public const string SpacePath = "SpacePath";
        public const string ShareLink = "ShareLink";
    }
}
