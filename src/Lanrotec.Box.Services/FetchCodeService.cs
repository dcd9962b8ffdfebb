using System;
using System.IO;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Collections.Generic;
using EntityFramework.Extensions;
using Lanrotec.Core;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 共享文件提取码服务
    /// </summary>
    public partial class FetchCodeService : FetchCodeServiceBase
    {
        /// <summary>
        /// 将提取码中的不安全字符过滤掉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string CleanStr(string input)
        {
            // Drops angle brackets, parentheses and both quote kinds from a fetch code; every
            // other character passes through unchanged. An input of only such characters yields an
            // empty string.
            var temp = new System.Text.StringBuilder();

            var arr = input.ToCharArray();
            foreach (var item in arr)
            {
                if (item == '<' || item == '>' || item == '(' || item == ')' || item == '\"' || item == '\'')
                    continue;

                temp.Append(item);
            }

            return temp.ToString();
        }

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


        /// <summary>
        /// 生成一个过期提取码
        /// </summary>
        /// <param name="spaceFileIds"></param>
        /// <returns></returns>
        public static Share AddTempFetchCode(string[] spaceFileIds, DateTime? endTime = null)
        {
            // A null or empty id array returns null instead of creating a share.
            if (spaceFileIds.IsNullOrEmpty()) return null;

            //获取提取码
            var fileCount = spaceFileIds.Count();
            // The temporary share has the Temporary status and one ShareFile per id, taken from
            // the raw ids, before any existence check.
            var tempState = (int)InfoStatus.Temporary;

            //设置过期时间为两天
            var endDate = endTime ?? DateTime.Now.AddDays(2);

            // With no endTime given, the share expires two days after the call, for example a call
            // at 10:00 on one day expires at 10:00 two days later.
            using (var db = NewDB)
            {
                var share = new Share { FetchCode = NewFetchCode(false, true), ShareUserId = CurrentUserId, Time = DateTime.Now, Power = (int)SharePower.Download };
                share.EndTime = endDate;
                share.Status = tempState;
                db.Share.AddObject(share);
                foreach (var id in spaceFileIds)
                    db.ShareFile.AddObject(new ShareFile { Id = IdManager.GeneralId(), FetchCode = share.FetchCode, SpaceFileId = id });
                db.SaveChanges();
                return share;
            }
        }


        /// <summary>
        /// 获取可以下载的提取码
        /// </summary>
        /// <param name="spaceFileIds">文件ids</param>
        /// <returns>提取码</returns>
        public static string GetCanDownloadFetchCode(string[] spaceFileIds)
        {
            var name = string.Empty;
            return GetCanDownloadFetchCode(spaceFileIds, ref name);
        }

        public static string GetCanDownloadFetchCode(string[] spaceFileIds, ref string name)
        {
            // Null or empty input returns null; ids outside the current space or matching nothing
            // throw.
            if (spaceFileIds.IsNullOrEmpty()) return null;

            //只能取当前空间中的文件
            SpaceFileService.CheckAuth(spaceFileIds);

            using (var db = NewDB)
            {
                //判断文件是否都还存在
                var dbFiles = db.SpaceFile.Where(c => spaceFileIds.Contains(c.Id) && (c.State & (int)FileState.Deleted) == 0).ToArray();

                if (dbFiles.IsNullOrEmpty()) throw new MessageException("文件不存在");


                // A file whose stored File row is missing or not completely uploaded is treated as
                // lost and the whole call fails, listing the lost file names.
                var userFiles = dbFiles.Select(c => c.FileId).ToArray();
                var storedFiles = db.File.Where(c => userFiles.Contains(c.Id) && c.UploadSize >= c.Size).Select(c => c.Id).ToArray();

                var lostFiles = dbFiles.Where(c => c.Type != (int)FileTypes.Folder && !storedFiles.Contains(c.FileId)).ToArray();

                if (!lostFiles.IsNullOrEmpty())
                {
                    var names = lostFiles.Select(c => c.Name).ToArray();
                    throw new MessageException(string.Format("以下文件不存在，请修改分享文件后继续执行 \r\n{0}", string.Join("\r\n", names)));
                }

                //重新赋值
                spaceFileIds = dbFiles.Select(c => c.Id).ToArray();

                // The caller's name is only filled in when it came in empty: the name of the first
                // file, which the download is saved under.
                if (string.IsNullOrEmpty(name))
                {
                    name = dbFiles[0].Name;
                }

                //判断是否已经存在提取码
                // Reuses a temporary code of the current user for exactly these files that has
                // not yet expired.
                var userId = CurrentUserId;
                var temporary = (int)InfoStatus.Temporary;
                var now = DateTime.Now;
                var ids = spaceFileIds;
                var share = db.Share.Where(c => c.ShareUserId == userId && c.Status == temporary && c.EndTime > now).ToArray()
                    .FirstOrDefault(c => db.ShareFile.Where(f => f.FetchCode == c.FetchCode).Select(f => f.SpaceFileId).ToArray().OrderBy(i => i).SequenceEqual(ids.OrderBy(i => i)));

                if (share != null)
                {
                    //更新当前文件的提取码并返回
                    share.Time = DateTime.Now;
                    share.EndTime = DateTime.Now.AddHours(1);
                    db.SaveChanges();

                    return share.FetchCode;
                }
            }

            //一小时过期
            return AddTempFetchCode(spaceFileIds, DateTime.Now.AddHours(1)).FetchCode;
        }


        /// <summary>
        /// 检查用户访问文件权限
        /// </summary>
        /// <param name="code">提取码</param>
        /// <param name="spaceFileIds">访问的文件ids</param>
        /// <returns>可以用于下载文件信息</returns>
        public static SpaceFileInfo[] CheckAuth(string code, IEnumerable<string> spaceFileIds)
        {
            // The id list is required; an empty one throws. Without a code the files must be in
            // the current space.
            if (spaceFileIds.IsNullOrEmpty()) throw new MessageException("参数 spaceFileIds 不能为空");

            //检查提取码
            if (string.IsNullOrEmpty(code))
                SpaceFileService.CheckAuth(spaceFileIds.ToArray());

            using (var db = NewDB)
            {
                var ids = spaceFileIds.ToArray();
                if (!string.IsNullOrEmpty(code))
                {
                    var now = DateTime.Now;
                    var temporary = (int)InfoStatus.Temporary;
                    var normal = (int)InfoStatus.Normal;
                    // With a code, a file is returned only when a ShareFile row of that code names
                    // it and the share is temporary or normal and not expired.
                    var valid = db.Share.Any(sh => sh.FetchCode == code && (sh.Status == temporary || sh.Status == normal) && (sh.EndTime == null || sh.EndTime > now));
                    ids = valid ? db.ShareFile.Where(m => m.FetchCode == code && ids.Contains(m.SpaceFileId)).Select(m => m.SpaceFileId).ToArray() : new string[0];
                }

                var data = (from sf in db.SpaceFile
                            join f in db.File on sf.FileId equals f.Id
                            where ids.Contains(sf.Id)
                            select new { sf, f }).ToArray()
                            .Select(o => new SpaceFileInfo { SpaceId = o.sf.SpaceID, FileId = o.f.Id, SpaceFileId = o.sf.Id, Type = o.sf.Type, Name = o.sf.Name, StoreId = o.f.StoreId, UserId = o.sf.UserId, Path = o.f.Path, Size = o.f.Size, UploadedSize = o.f.UploadSize, ACL = o.sf.ACL }).ToArray();



                // An empty result means the code no longer grants these files.
                if (data.IsNullOrEmpty()) throw new MessageException("文件已经失效，请联系分享用户");

                return data;
            }
        }


        /// <summary>
        /// 分享文件下载
        /// </summary>
        /// <param name="info">下载信息</param>
        /// <returns></returns>
        public static string Download(DownloadInfo info)
        {
            // A null file means the code does not grant this file, and the call throws instead of
            // building a link.
            var file = CheckAuth(info.FetchCode, info.FileIds).FirstOrDefault();
            if (file == null)
                throw new MessageException("没有下载文件的权限，请输入提取码后下载文件");

            // Download links go to the temporary download handler, under the given name or the
            // file's own.
            return DownloadService.GetDownloadUrl(info.FetchCode, file.SpaceFileId, info.Name ?? file.Name);
        }


        static void SetClickToday(SpaceFileInfo file)
        {
            // 每次打开记一条打开日志，当天的点击数由日志数出
            LogServiceBase.AddLog(DataTypes.SpaceFile, file.SpaceFileId, ActionTypes.FileOpen, CurrentUserId ?? file.UserId, null, file.Size);
        }

        /// <summary>
        /// 预览分享文件
        /// </summary>
        /// <param name="info">预览文件相关信息</param>
        /// <returns>redirecutrl</returns>
        public static string Open(DownloadInfo info)
        {
            // Opening a file counts a click, while downloading does not.
            var file = CheckAuth(info.FetchCode, info.FileIds).FirstOrDefault();
            if (file == null)
                throw new MessageException("没有下载文件的权限，请输入提取码后下载文件");

            //把今日点击数加1
            SetClickToday(file);

            // Preview goes to the open handler with the same code.
            return OpenService.GetOpenUrl(false, info.FetchCode, file.SpaceFileId);
        }
    }
}
