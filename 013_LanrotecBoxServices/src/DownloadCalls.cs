// 文件服务调用的提取码、下载与打开的成员（SpaceFileService.Open/Download/Thumb，RecycleService.DoDelete）。
// FetchCodeService.cs、DownloadService.cs（上传下载的任务）与 OpenService.cs（预览的任务）加入编译时由它们的成员取代，
// 此文件随之删除；其中 DeleteBySpaceFileId 已按程序的模型写好，其余的在那之前抛出 NotImplementedException。
using System;
using System.Collections.Generic;
using System.Linq;
using EntityFramework.Extensions;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Data
{
    public static class Const
    {
        /// <summary>
        /// 以它结尾的文件编号，打开时提取码后加 "~"
        /// </summary>
        public const string TargetV2FileKey = "~v2";
    }
}

namespace Lanrotec.Box.Core
{
    public static class IdSuffix
    {
        /// <summary>
        /// 下载地址中文件编号的后缀，取提取码前去掉
        /// </summary>
        public const string SpaceFile = "~sf";
    }
}

namespace Lanrotec.Box.Services
{
    public partial class FetchCodeService : FetchCodeServiceBase
    {
        /// <summary>
        /// 删除这些文件的分享记录，不再有文件的分享标为已删除
        /// </summary>
        public static int DeleteBySpaceFileId(params string[] fileIds)
        {
            using (var db = NewDB)
            {
                var codes = db.ShareFile.Where(s => fileIds.Contains(s.SpaceFileId)).Select(s => s.FetchCode).Distinct().ToArray();
                var count = db.ShareFile.Where(s => fileIds.Contains(s.SpaceFileId)).Delete();
                var deleted = (int)InfoStatus.Deleted;
                db.Share.Where(s => codes.Contains(s.FetchCode) && !db.ShareFile.Any(f => f.FetchCode == s.FetchCode)).Update(s => new Share { Status = deleted });
                return count;
            }
        }

        public static string GetCanDownloadFetchCode(string[] spaceFileIds)
        {
            throw new NotImplementedException();
        }

        public static string GetCanDownloadFetchCode(string[] spaceFileIds, ref string name)
        {
            throw new NotImplementedException();
        }

        public static SpaceFileInfo[] CheckAuth(string code, IEnumerable<string> spaceFileIds)
        {
            throw new NotImplementedException();
        }
    }

    public partial class DownloadService
    {
        public static void To404()
        {
            throw new NotImplementedException();
        }

        public static string GetDownloadUrl(string code, string id, string name = null)
        {
            throw new NotImplementedException();
        }
    }

    public partial class OpenService
    {
        public static string GetOpenUrl(bool isAbs, string code, params string[] ids)
        {
            throw new NotImplementedException();
        }
    }
}
