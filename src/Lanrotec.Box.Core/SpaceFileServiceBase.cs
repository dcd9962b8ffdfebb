using Lanrotec.Core;
using Lanrotec.Box.Data;
using System;
using System.Linq;
using System.Web;
using System.Data.Entity.Validation;
using System.Data.Entity;
using System.Data;
#if !DEVICE
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;
#endif
using System.IO;
using Lanrotec.Core.Ajax;
using System.Drawing.Drawing2D;
using System.Collections.Concurrent;

namespace Lanrotec.Box.Core
{
    public class SpaceFileServiceBase : ServiceBase
    {
        public static int BaseOrgSpaceFileACL = ExObject.ToInt((FileACL)352);
        public static int FullOrgSpaceFileACL = ExObject.ToInt((FileACL)373);

        public static void CheckAuthSelfOrManager(params string[] fileIds)
        {
            if (fileIds != null)
            {
                using (BoxDataEntities db = new BoxDataEntities())
                {
                    var oriAddIds = fileIds.ToList();

                    var fileAry = db.SpaceFileInfo.Where(t => t.IsDelete == 0 && fileIds.Contains(t.ID)).Select(t => new { ID = t.ID, AddID = t.AddID, Name = t.Name })
                        .ToArray();

                    ThrowNoAuthForNotExistFiles(oriAddIds, fileAry);

                    var errs = fileAry.Where(t => t.AddID != UserContext.Current.UserId).ToArray();

                    if (errs.Length > 0)
                    {
                        throw new LanrotecException("没有权限进行此操作【" + string.Join(",", errs.Select(t => t.Name)) + "】。");
                    }
                }
            }
        }

        /// <summary>
        /// 抛出没有权限异常
        /// </summary>
        public static void ThrowNoAuthError(params string[] names)
        {
            throw new LanrotecException($"【{string.Join(",", names)}】没有权限或不存在，操作无效。");
        }

        /// <summary>
        /// 按空间检查ACL，需要拥有该权限
        /// </summary>
        public static bool CheckAuthBySpace(BoxDataEntities db, FileACL aclType, string userId, string spaceFileId, bool noAuthException = true)
        {
            var ret = false;

            if (!string.IsNullOrEmpty(spaceFileId))
            {
                ret = (db.RPT_SpaceFile_UserAuth
                    .Where(t => t.UserID == userId && t.SpaceFileID == spaceFileId && t.AclType == (int)aclType).FirstOrDefault() != null);

                if (!ret && noAuthException)
                {
                    LanrotecException.ThrowIfNull(spaceFileId, $"{nameof(spaceFileId)} 不可为空。");
                    LanrotecException.Throw(LanrotecExceptionType.NoOrRejectAuthError, $"【{spaceFileId}】没有权限或不存在，操作无效。");
                }
            }

            return ret;
        }

        /// <summary>
        /// 按空间检查ACL，需要拥有该权限
        /// </summary>
        public static string[] CheckAuthBySpace(BoxDataEntities db, FileACL aclType, string userId, string[] spaceFileIds, bool noAuthException = true)
        {
            string[] ret = null;

            if (spaceFileIds != null)
            {
                var temp = spaceFileIds.ToList();

                var files = db.RPT_SpaceFile_UserAuth.Where(t => t.UserID == userId && spaceFileIds.Contains(t.SpaceFileID) && t.AclType == (int)aclType)
                    .Select(t => t.SpaceFileID).ToArray();

                temp.RemoveAll(t => files.Contains(t));

                if (temp.Count > 0)
                {
                    ret = temp.ToArray();

                    if (noAuthException)
                    {
                        ThrowNoAuthForNotExistFiles(null, ret.Select(t => new { ID = t, Name = "" }).ToArray());
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 检查空间或是分享的ACL
        /// </summary>
        /// <param name="canByShare">能否通过分享验证</param>
        /// <param name="noAuthException">无权限时会产生异常</param>
        public static void CheckAuthBySpaceOrShare(FileACL aclType, string spaceId, string spaceFileId, bool canByShare = true, bool noAuthException = true, string byFetchCode = null)
        {
            using (var db = new BoxDataEntities())
            {
                CheckAuthBySpaceOrShare(db, aclType, spaceId, spaceFileId, canByShare, noAuthException, byFetchCode);
            }
        }

        /// <summary>
        /// 检查空间或是分享的ACL
        /// </summary>
        /// <param name="canByShare">能否通过分享验证</param>
        /// <param name="noAuthException">无权限时会产生异常</param>
        public static bool CheckAuthBySpaceOrShare(BoxDataEntities db, FileACL aclType, string spaceId, string spaceFileId,
            bool canByShare = true, bool noAuthException = true, string byFetchCode = null)
        {
            var userId = UserContext.Current.UserId;

            var ret = (db.RPT_SpaceFile_UserAuth.Where(t => t.UserID == userId && t.SpaceID == spaceId
                        && t.SpaceFileID == spaceFileId && t.AclType == (int)aclType).FirstOrDefault() != null);

            var mustByFetchCode = false;

            var fetchCodeWrongStr = string.Empty;

            if (!ret && canByShare)
            {
                //file share
                var hasShare = db.FileShare.Any(t => t.FileID == spaceFileId);

                if (hasShare)
                {
                    var share = db.FileShare.Where(t => t.FileID == spaceFileId)
                        .ToArray()
                        .Where(t => CheckShareValid(t.StartTime, t.EndTime));

                    if (share.Any())
                    {
                        var sp = share.FirstOrDefault(t => string.Join(",", t.ShareUsers.Split(',').Union(new[] { t.CreateUserID })).Split(',').Contains(userId));

                        if (sp != null)
                        {
                            ret = (SharePower)sp.Power == SharePower.All || (int)(((SharePower)sp.Power) & (SharePower)aclType) > 0;
                            if (!ret) fetchCodeWrongStr += "【分享权限不足】";
                        }
                        else
                        {
                            var fCode = share.Select(t => new { t.ID, t.FetchCode }).FirstOrDefault();
                            if (fCode?.FetchCode != null)
                            {
                                mustByFetchCode = true;

                                if (byFetchCode == null)
                                {
                                    fetchCodeWrongStr += "【请验证提取码】";
                                }
                                else if (share.First().FetchCodeWrongCount >= BoxConfig.FetchCodeWrongMaxCount)
                                {
                                    fetchCodeWrongStr += "【提取码验证错误超出限制次数】";
                                }
                                else if (byFetchCode == fCode.FetchCode)
                                {
                                    //通过分享验证
                                    ret = (SharePower)(share.FirstOrDefault()?.Power ?? 0) == SharePower.All || (int)(((SharePower)share.FirstOrDefault().Power) & (SharePower)aclType) > 0;
                                    if (!ret) fetchCodeWrongStr += "【分享权限不足】";

                                    //Clear count
                                    if (ret && fCode.FetchCode != null && share.First().FetchCodeWrongCount > 0)
                                    {
                                        var shareObj = db.FileShare.Where(t => t.ID == fCode.ID).FirstOrDefault();
                                        if (shareObj != null)
                                        {
                                            shareObj.FetchCodeWrongCount = 0;
                                            db.SaveChanges();
                                        }
                                    }
                                }
                                else if (byFetchCode != fCode.FetchCode)
                                {
                                    fetchCodeWrongStr += "【请验证提取码】验证码错误！";

                                    var shareObj = db.FileShare.Where(t => t.ID == fCode.ID).FirstOrDefault();
                                    if (shareObj != null)
                                    {
                                        //累计错误次数
                                        shareObj.FetchCodeWrongCount += 1;

                                        db.SaveChanges();
                                    }
                                }
                            }
                            else
                            {
                                //不是共享人员，也没有提取码
                                fetchCodeWrongStr += "【共享人验证错误】";
                            }
                        }
                    }
                    else
                    {
                        //过期
                        fetchCodeWrongStr += "【共享链接过期】";
                    }
                }

                // share list or message
                if (!ret && userId != null)
                {
                    var dtype = new[] { (int)BizBillKeys.FileShareContact, (int)BizBillKeys.NetDiskMessage };
                    var posts = db.BizBill.Where(t => t.FK_ID == spaceFileId && dtype.Contains(t.BizKeyType) && t.IsDelete == 0).ToArray();

                    if (posts.Any(p => p.ToUsers.Contains(userId) || p.CreateUserID == userId))
                    {
                        var post = posts.OrderByDescending(t => t.ToUsers.Contains(userId)).ThenByDescending(p => p.CreateTime).FirstOrDefault();

                        if (post != null)
                        {
                            var power = (SharePower)post.UserPower;

                            ret = power == SharePower.All || (power & (SharePower)aclType) > 0;
                        }
                        else
                        {
                            fetchCodeWrongStr += "【文件无可用共享】";
                        }
                    }
                    else
                    {
                        fetchCodeWrongStr += "【文件无可用共享】";
                    }
                }
            }

            if (!ret && noAuthException)
            {
                LanrotecException.ThrowIfNull(spaceFileId, $"{nameof(spaceFileId)} 不可为空。");

                if (mustByFetchCode && byFetchCode == null)
                {
                    //抛出需要提取码验证的异常
                    LanrotecException.Throw(LanrotecExceptionType.NoOrRejectAuthError, $"【{spaceFileId}】需要提取码验证 {AppContext.NeedFetchCodeErrorTag}。" + fetchCodeWrongStr);
                }
                else
                {
                    LanrotecException.Throw(LanrotecExceptionType.NoOrRejectAuthError, $"【{spaceFileId}】没有权限或不存在，操作无效。" + fetchCodeWrongStr);
                }
            }

            return ret;
        }

        /// <summary>
        /// 取得文件在空间内的的权限 2021/01/04
        /// </summary>
        public static int GetSpaceFileAuth(BoxDataEntities db, string spaceId, string spaceFileId)
        {
            var auth = new[] { (int)FileACL.Read, (int)FileACL.ViewHistory, (int)FileACL.AddComment, (int)FileACL.CommentReply, (int)FileACL.Write, (int)FileACL.Manager };

            if ((spaceFileId != null))
            {
                var userId = UserContext.Current.UserId;

                var ret = (db.RPT_SpaceFile_UserAuth.Where(t => t.UserID == userId && t.SpaceID == spaceId && t.SpaceFileID == spaceFileId)
                    .OrderByDescending(t => t.AclType).Select(t => t.AclType).FirstOrDefault());

                //file share
                var hasShare = db.FileShare.Any(t => t.FileID == spaceFileId);

                if (hasShare)
                {
                    var share = db.FileShare.Where(t => t.FileID == spaceFileId && t.CreateUserID == userId)
                        .ToArray().Where(t => CheckShareValid(t.StartTime, t.EndTime));

                    if (share.Any())
                    {
                        var sp = share.Any(t => string.Join(",", t.ShareUsers.Split(',').Union(new[] { t.CreateUserID })).Split(',').Contains(userId));

                        if (sp)
                        {
                            ret = Math.Max(ret, (int)(SharePower)(share.FirstOrDefault()?.Power ?? 0));
                        }
                    }
                }

                //share list or message

                {
                    var dtype = new[] { (int)BizBillKeys.FileShareContact, (int)BizBillKeys.NetDiskMessage };
                    var posts = db.BizBill.Where(t => t.FK_ID == spaceFileId && dtype.Contains(t.BizKeyType) && t.IsDelete == 0).ToArray();

                    if (posts.Any(p => p.ToUsers.Contains(userId) || p.CreateUserID == userId))
                    {
                        var post = posts.OrderByDescending(t => t.ToUsers.Contains(userId)).ThenByDescending(p => p.CreateTime).FirstOrDefault();

                        if (post != null)
                        {
                            var power = post.UserPower;

                            ret = Math.Max(ret, power);
                        }
                    }
                }

                var authRet = auth.Where(s => s <= ret).LastOrDefault();

                return authRet;
            }

            return 0;
        }

        public static void ComputeSize(string path, out int count, out long size)
        {
            count = 0;
            size = 0;

            foreach (var fl in BoxHelper.GetFiles(path, null, true))
            {
                count++;
                size += FileHelper.GetFileLength(fl);

                (count % (BoxHelper.ExportFilePageCount)).LogNoCount($"正在递归文件夹，文件总数，已经完成了{count}个。", 0.04);
            }
        }

        public static ActionResult ImportFiles(string toDir, string path, string userId, bool useMove)
        {
            var dir = FileHelper.GetDir(path);

            var sEntry = new DirectoryEntry(dir);

            var fEntry = FileHelper.GetFileEntry(path);

            var spaceId = FileTree.FindPK(toDir); UserContext.Current.SetOperationID(spaceId);

            CheckAuthBySpace(FileACL.Write, spaceId);

            var from = useMove ? FileOperateType.Move : FileOperateType.Copy;

            var nEntry = SpaceHelper.CreateDirectoryTree(toDir, sEntry, u =>
            {
                if (u == sEntry)
                {
                    fEntry.Name = ExFileOperate.GetAviliableName(fEntry);

                    ExFileOperate.Action(from, fEntry, u);
                }
                else
                {
                    ExFileOperate.Action(from, u, u.Parent);
                }

                AsyncCompute.SetProgress($"正在导出文件{u.Name}", 0.4);
            });

            var nPath = nEntry.Path;

            var path2 = nPath + "/" + fEntry.Name;

            var (id, act) = FileStoreManager.GetFile(path2);

            return new ActionResult(new { FileId = id, Path = path2 });
        }
    }
}
