/*
 * Extends the core path manager with a thumbnail directory, resolved once in the constructor from
 * an absolute path or from one under Root.
 */
using System;
using System.IO;

namespace Lanrotec.Box.Core.IO
{
    /// <summary>
    /// 管理文件或是文件夹的路径，这是派生出来的类
    /// </summary>
    public class PathManage : Lanrotec.Core.IO.PathManage
    {
        public string ThumbDir;

        static PathManage()
        {
        }
        public PathManage(Lanrotec.Core.IO.IOHelper helper, string rootPath = "~/upload/", string thumbDir = "thumbs", long fileMaxSize = 10485760) : base(helper, rootPath, fileMaxSize)
        {
            // A relative thumbDir is joined to Root as plain strings. Trailing slashes are trimmed
            // and one separator is added, so the path always ends in exactly one.
            if (Path.IsPathRooted(thumbDir))
            {
                ThumbDir = thumbDir.TrimEnd(new char[] { '/', '\\' }) + Path.DirectorySeparatorChar;
            }
            else
            {
                ThumbDir = (Root + thumbDir).TrimEnd(new char[] { '/', '\\' }) + Path.DirectorySeparatorChar;
            }
        }

    }
}
