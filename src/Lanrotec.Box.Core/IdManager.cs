/*
 * Generates string ids from the 32 lowercase hex digits of a new GUID, optionally behind a
 * two-character prefix. The prefix marks folder ids, file ids and the two kinds of fetch code, and
 * the Is methods tell these kinds apart by that prefix alone.
 */
using System;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// ID管理类 采用全局唯一标识符(Guid)算法自动生成不同 每一种 类型的Id以首字母为标志
    /// </summary>
    public static class IdManager
    {
        public const string FolderIdStart = "d0";
        public const string FileIdStart = "f0";
        public const string FetchCodeStart_File = "ef";
        public const string FetchCodeStart_Folder = "ed";

        /// <summary>
        /// The "N" format drops the dashes, so FolderId yields "d0" plus 32 hex digits, 34
        /// characters in all.
        /// </summary>
        public static string GeneralId()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static string FolderId()
        {
            return FolderIdStart + GeneralId();
        }

        public static string FileId()
        {
            return FileIdStart + GeneralId();
        }

        public static string FetchCode_File()
        {
            return FetchCodeStart_File + GeneralId();
        }

        public static string FetchCode_Folder()
        {
            return FetchCodeStart_Folder + GeneralId();
        }

        /// <summary>
        /// A null id returns false instead of throwing, and any string starting with "d0" counts as
        /// a folder id.
        /// </summary>
        public static bool IsFolderId(string id)
        {
            if (id == null) return false;
            return id.StartsWith(FolderIdStart);
        }

        public static bool IsFileId(string id)
        {
            if (id == null) return false;

            return id.StartsWith(FileIdStart);
        }

        public static bool IsFileFetchCode(string code)
        {
            return code.StartsWith(FetchCodeStart_File);
        }

        public static bool IsFolderFetchCode(string code)
        {
            return code.StartsWith(FetchCodeStart_Folder);
        }

    }

    public static class IdSuffix
    {
        /// <summary>
        /// 下载地址中文件编号可带的后缀，取提取码前去掉；只含编号中不会出现的字符
        /// </summary>
        public const string SpaceFile = "~s";
    }
}
