/*
 * A plain data record for a stored file in a space; OpenService reads its Name, Path, FileId and
 * Size when building previews.
 */
using System;
using System.Web;

namespace Lanrotec.Box.Services
{
    public class SpaceFileInfo
    {
        public string SpaceId;

        public string FileId;

        public string SpaceFileId;

        public int Type;

        public string Name;

        public string StoreId;

        public string UserId;

        public string Path;

        public long Size;

        //已经上传的大小（文件没上传完）
        public long? UploadedSize;

        public int? ACL;
    }
}
