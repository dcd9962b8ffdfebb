/*
 * Serves share requests for a file space: reading a share and its files, changing its options,
 * creating share links, mailing them, praising and commenting, and sending shares to users. Most
 * actions read the share key through FetchCode and open a fresh NewDB context for the call.
 * Readers pass the key and the form password to ShareServiceBase.CheckShare, while owner-only
 * actions filter Share rows by the key and CurrentUserId. Results are returned as ActionResult or
 * PageResult objects. UpdateShareCount keeps SpaceFile.ShareCount in line with the ShareFile rows
 * of normal-status shares, and it is rerun after links are created or cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using SWC = System.Web.Caching;
using Lanrotec.Box.FileConverters;
using EntityFramework.Extensions;
using Lanrotec.Core;

namespace Lanrotec.Box.Services
{
    public partial class ShareService : ServiceBase
    {
        /// <summary>
        /// 分享提取码
        /// </summary>
        public static string FetchCode
        {
            // Prefers the request's code parameter and falls back to Id when code is null or
            // empty, so a request may name the share either way.
            get
            {
                var code = Request["code"];
                if (!string.IsNullOrEmpty(code))
                {
                    return code;
                }
                return Id;
            }
        }

        /// <summary>
        /// 根据Id获取分享信息
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetById()
        {
            using (var context = NewDB)
            {
                var fetchCode = FetchCode;
                //检查分享：状态、过期、密码、登录、指定的人
                var share = ShareServiceBase.CheckShare(context, fetchCode, RForm["password"]);
                // CheckShare returns the share it accepted, and its FetchCode replaces the request
                // text so the file and praise queries below use the share's own key.
                fetchCode = share.FetchCode;
                var userId = CurrentUserId;

                //获取分享信息
                var files = (from s in context.ShareFile
                             join f in context.SpaceFile on s.SpaceFileId equals f.Id
                             where s.FetchCode == fetchCode && ((int)FileState.Deleted & f.State) == 0
                             select new { id = f.Id, name = f.Name, type = f.Type, size = f.Size, time = f.Time }).ToArray();
                // The owner gets every capability whatever Power holds; other users get only the
                // bits that HasPower reports.
                var isCreated = share.ShareUserId == userId;
                // praised is true when the current user has a Praise log on this share, the same
                // kind of row that Praise writes and UnPraise deletes.
                return ActionResult.Success(new
                {
                    code = fetchCode,
                    title = share.Title,
                    summary = share.Summary,
                    user = context.User.Where(u => u.Id == share.ShareUserId).Select(u => u.NickName).FirstOrDefault(),
                    time = share.Time,
                    endTime = share.EndTime,
                    size = share.Size,
                    isPublic = share.IsPublic,
                    needLogin = share.NeedLogin,
                    power = share.Power,
                    files,
                    isCreated,
                    canDown = isCreated || share.HasPower(SharePower.Download),
                    canUpload = isCreated || share.HasPower(SharePower.Upload),
                    canComment = isCreated || share.HasPower(SharePower.Comment),
                    praised = context.Log.Any(m => m.UserId == userId && m.InfoType == DataTypes.Share && m.InfoId == fetchCode && m.Action == ActionTypes.Praise)
                });
            }
        }

        /// <summary>
        /// 获取文件详情
        /// </summary>
        /// <returns></returns>
        public static ActionResult<object> GetFileInfo()
        {
            var fileId = Request["fileId"];

            using (var context = NewDB)
            {
                // The share and password are checked before the file-in-share test, and both
                // happen before any file data is read.
                var share = ShareServiceBase.CheckShare(context, FetchCode, RForm["password"]);
                //只能查看分享中的文件
                if (!ViewShareService.IsInShare(context, fileId, share.FetchCode))
                {
                    return ActionResult<object>.Faild($"【{fileId}】没有权限或不存在，操作无效。");
                }
                // Only display fields are projected; the share's Power is added to the result so
                // the client knows what it may do with the file.
                var file = context.SpaceFile.Where(a => a.Id == fileId).Select(a => new
                {
                    name = a.Name,
                    size = a.Size,
                    time = a.Time,
                    type = a.Type
                }).FirstOrDefault();

                return ActionResult<object>.Success(new
                {
                    file.name,
                    file.size,
                    file.time,
                    file.type,
                    power = share.Power
                });
            }
        }

        /// <summary>
        /// Sets NeedLogin on a share owned by the current user through a bulk Update. A row count
        /// of zero means no share matched the key and owner, and that is reported as a share error.
        /// Any form value other than the exact text true clears the flag.
        /// </summary>
        public static ActionResult SetNeedLogin()
        {
            var code = FetchCode;
            var needLogin = RForm["needLogin"] == "true";
            using (var db = NewDB)
            {
                // Update runs as a single statement on the database without loading the entity, so
                // no change tracking or SaveChanges is involved.
                if (db.Share.Update(m => m.FetchCode == code && m.ShareUserId == CurrentUserId, m => new Share
                {
                    NeedLogin = needLogin
                }) == 0)
                {
                    return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError");
                }
                return ActionResult.Success();
            }
        }

        /// <summary>
        /// 设置权限
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetPower()
        {
            var code = FetchCode;
            // A missing or non-numeric power becomes 0 through ToInt(0), and the value is stored
            // as is.
            var power = RForm["power"].ToInt(0);
            var normalStatus = ExObject.ToInt(InfoStatus.Normal);
            using (var context = NewDB)
            {
                // Only a normal-status share owned by the current user can be changed; the entity
                // is loaded and then saved through change tracking.
                var share = context.Share.FirstOrDefault(s => s.FetchCode == code && s.ShareUserId == CurrentUserId && s.Status == normalStatus);
                if (share == null)
                {
                    return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError");
                }
                share.Power = power;
                context.SaveChanges();
            }

            return ActionResult.Success();
        }


        /// <summary>
        /// 获取所有分享：我分享的与分享给我的
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetShares()
        {
            var userId = CurrentUserId;
            var normalStatus = ExObject.ToInt(InfoStatus.Normal);
            var now = DateTime.Now;
            using (var context = NewDB)
            {
                // A share is listed when it has normal status, is not past EndTime (null means no
                // end), and was either created by the user or targeted at the user through
                // ShareTarget.
                var query = context.Share.Where(s => s.Status == normalStatus && (s.EndTime == null || s.EndTime >= now)
                    && (s.ShareUserId == userId || context.ShareTarget.Any(t => t.FetchCode == s.FetchCode && t.ToId == userId)));
                // The total is counted before paging so the client can work out the number of
                // pages.
                var total = query.Count();
                // Newest first, and Skip/Take cut the page window out of Paging: with PageStart 20
                // and PageSize 10, rows 21 to 30 are returned. isSelf tells the client which
                // shares the user owns.
                var result = query.OrderByDescending(a => a.Time).Skip(Paging.PageStart).Take(Paging.PageSize).Select(a => new
                {
                    id = a.FetchCode,
                    name = a.Title,
                    user = context.User.Where(u => u.Id == a.ShareUserId).Select(u => u.NickName).FirstOrDefault(),
                    size = a.Size,
                    time = a.Time,
                    endTime = a.EndTime,
                    isSelf = a.ShareUserId == userId
                }).ToArray();
                return new PageResult(total, result);
            }
        }

        public static ActionResult CreateShareLink()
        {
            // Empty segments are removed, so "a,,b," gives two ids and a missing field gives none,
            // which triggers the argument error below.
            var fileIds = (RForm["fileIds"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var isPublic = RForm["isPublic"] == "true";
            if (fileIds.Length == 0)
            {
                return ActionResult.Faild("cpc.server.share.service.createShareLink.argsError");//请指定文件ID
            }
            //只能分享当前空间中的文件
            SpaceFileService.CheckAuth(fileIds);
            var normalStatus = ExObject.ToInt(InfoStatus.Normal);

            using (var db = NewDB)
            {
                // The Share and ShareFile inserts and the share count updates are committed
                // together at the end; the early return for an existing public share leaves
                // without calling Commit.
                using (var transaction = BoxTransaction.CreateTransaction(db))
                {
                    //如果已存在包含相同文件的公共分享，则直接返回

                    if (isPublic)
                    {
                        // A public share is reused only when it holds exactly these files. The
                        // number of its ShareFile rows found in fileIds must equal the id count,
                        // and so must its total ShareFile count. With ids a,b, a share holding
                        // a,b,c fails the second test and a share holding only a fails the first.
                        var fileCount = fileIds.Length;

                        var share = db
                            .Share
                            .Where(m => m.Status == normalStatus && m.IsPublic == isPublic
                                && db.ShareFile.Count(m2 => m2.FetchCode == m.FetchCode && fileIds.Contains(m2.SpaceFileId)) == fileCount
                                && db.ShareFile.Count(m2 => m2.FetchCode == m.FetchCode) == fileCount
                                )
                            .Select(m => new
                            {
                                m.FetchCode,
                                m.NeedLogin,
                                m.Title,
                                m.Summary
                            })
                            .FirstOrDefault();
                        if (share != null)
                        {
                            // A reused share's URL is built from its FetchCode, while a new
                            // share's URL is built from the public code derived below.
                            return ActionResult.Success(new
                            {
                                Code = share.FetchCode,
                                ShareUrl = ExString.format(FetchCodeServiceBase.ShareUrlFormat, share.FetchCode),
                                Title = share.Title,
                                Summary = share.Summary,
                                NeedLogin = share.NeedLogin
                            });
                        }
                    }

                    //否则创建新的分享
                    var newCode = FetchCodeServiceBase.NewFetchCode(!isPublic, false, isPublic ? 6 : 20);
                    // NewFetchCode above gets 6 as its third argument for public shares and 20 for
                    // private ones. Private shares also get a generated password, while public
                    // ones keep it null.
                    var password = isPublic ? null : FetchCodeServiceBase.NewFetchPassword();
                    var newPublicCode = FetchCodeServiceBase.GetPublicCode(newCode);
                    var firstFileId = fileIds[0];
                    // The title starts from the first id's file name; FirstOrDefault yields null
                    // if that id has no SpaceFile row.
                    var firstFileName = db.SpaceFile.Where(m => m.Id == firstFileId).Select(m => m.Name).FirstOrDefault();
                    // When several files are shared, the count is appended: three files starting
                    // with report.doc give the title report.doc(3).
                    if (fileIds.Length > 1)//设置标题为第一个文件的名字( 3 )这样的格式
                    {
                        firstFileName += ExString.format("({0})", fileIds.Length);
                    }
                    // Casting to long? lets Sum yield null when no rows match, and ?? turns that
                    // into 0 instead of an error.
                    var totalSize = db.SpaceFile.Where(m => fileIds.Contains(m.Id)).Sum(m => (long?)m.Size) ?? 0;
                    var newShare = new Share
                    {
                        ShareUserId = CurrentUserId,
                        Time = DateTime.Now,
                        IsPublic = isPublic,
                        NeedLogin = false,//默认不需要登录
                        FetchCode = newCode,
                        FetchPassword = password,
                        Title = firstFileName,
                        Size = totalSize,
                        Status = normalStatus,
                    };
                    db.Share.AddObject(newShare);
                    // Each file id gets one ShareFile row with a freshly generated Id, linked to
                    // the new share's code.
                    fileIds.ForEach(m => db.ShareFile.AddObject(new ShareFile
                    {
                        Id = IdManager.GeneralId(),
                        FetchCode = newShare.FetchCode,
                        SpaceFileId = m
                    }));
                    // The save must come first, because UpdateShareCount counts ShareFile rows
                    // with database queries and would not see unsaved rows.
                    db.SaveChanges();
                    UpdateShareCount(db, fileIds);

                    transaction.Commit();
                    // The password is returned only here, at creation, and is null for public
                    // shares.
                    return ActionResult.Success(new
                    {
                        Code = newShare.FetchCode,
                        ShareUrl = ExString.format(FetchCodeServiceBase.ShareUrlFormat, newPublicCode),
                        NeedLogin = newShare.NeedLogin,
                        Password = password
                    });
                }
            }
        }

        /// <summary>
        /// 发送分享邮件
        /// </summary>
        /// <returns></returns>
        public static ActionResult SendNotifyMail()
        {
            var code = FetchCode;
            var toEmails = RForm["toEmails"];
            var subject = RForm["subject"];
            var body = RForm["body"];

            // Only the recipients and the body are required; the subject may be empty.
            if (string.IsNullOrEmpty(toEmails) || string.IsNullOrEmpty(body))
            {
                return ActionResult.Faild("cpc.server.share.service.sendMail.argsError");//请输入收件人邮箱与邮箱正文
            }

            using (var db = NewDB)
            {
                // The share is looked up by key alone, without filtering on owner or status.
                var share = db.Share.Where(m => m.FetchCode == code).Select(m => new
                {
                    m.FetchCode,
                    m.FetchPassword
                }).FirstOrDefault();

                //邮箱正文中必须包含分享码与分享密码

                if (share == null
                    || !body.ToLower().Contains(share.FetchCode.ToLower())
                    || (!string.IsNullOrEmpty(share.FetchPassword) && !body.Contains(share.FetchPassword.ToLower())))
                {
                    // The code test lowercases both the body and the share code. When the share
                    // has a password, the body must also contain the lowercased password.
                    return ActionResult.Faild("cpc.server.share.service.sendMail.argsError.2");//正文中必须包含分享码与分享密码，但正文中未找到
                }

                // The mail is sent before the log row is added and saved.
                MyContext.MailSender.Send(toEmails, true, subject, body);
                // Each sent mail is logged with its recipients, subject, body and sender under
                // type Share.
                db.MailLog.AddObject(new MailLog
                {
                    Id = IdManager.GeneralId(),
                    Emails = toEmails,
                    Subject = subject,
                    Body = body,
                    UserId = CurrentUserId,
                    Type = "Share",
                    Time = DateTime.Now
                });
                db.SaveChanges();
                return ActionResult.Success();
            }
        }

        /// <summary>
        /// For each file id, counts the ShareFile rows that point to the file through a share with
        /// normal status, and writes that number to SpaceFile.ShareCount with a bulk Update. The
        /// count is rebuilt from scratch each time, so repeat calls give the same result: a file in
        /// two normal shares and one share of another status gets 2.
        /// </summary>
        internal static void UpdateShareCount(BoxDataEntities db, IEnumerable<string> fileIds)
        {
            var normalStatus = ExObject.ToInt(InfoStatus.Normal);
            fileIds.ForEach(m =>
            {
                var shareCount = db.ShareFile.Count(m3 =>
                    m3.SpaceFileId == m
                    && db.Share.Any(
                        m4 => m4.FetchCode == m3.FetchCode && m4.Status == normalStatus));
                db.SpaceFile.Update
                (
                    m2 => m2.Id == m,
                    m2 => new SpaceFile
                        {
                            ShareCount = shareCount
                        }
                );
            });
        }

        /// <summary>
        /// 更新与该文件相关分享的总文件数
        /// </summary>
        internal static void UpdateShareCountByShares(BoxDataEntities db, IEnumerable<string> shareIds)
        {
            // Collects the file ids of every ShareFile row whose FetchCode is among shareIds and
            // recounts them. A file found in several of these shares appears more than once and is
            // simply recounted again.
            var fileIds = db
                .ShareFile
                .Where(m => shareIds.Contains(m.FetchCode))
                .Select(m => m.SpaceFileId)
                .ToArray();
            UpdateShareCount(db, fileIds);
        }

        /// <summary>
        /// 取消某个文件的分享（<br/>
        /// 取消时，若该文件是一个目录则还需取消其子文件的分享<br/>
        /// 若其父分享中只有这一个文件则解散该分享
        /// </summary>
        public static ActionResult CancelAll()
        {
            var ids = RForm["ids"].Split(',');

            using (var db = NewDB)
            {
                // Only ids owned by the current user are kept. GetFileChildIds is called with
                // them, and its result replaces ids for both the delete and the recount.
                ids = DBFuns.GetFileChildIds(db, db.SpaceFile.Where(m => ids.Contains(m.Id) && m.UserId == CurrentUserId).Select(m => m.Id).ToArray());
                FetchCodeService.DeleteBySpaceFileId(ids);
                // Counts are recomputed after the share rows are removed, so they reflect the
                // shares that remain.
                UpdateShareCount(db, ids);
                return ActionResult.Success();
            }
        }

        /// <summary>
        /// 增加分享访问记录中的喜欢类型记录
        /// </summary>
        public static ActionResult Praise()
        {
            var code = FetchCode;
            using (var db = NewDB)
            {
                var praiseType = ActionTypes.Praise;
                // The existence check means this path adds at most one praise log per user and
                // share, so repeated calls do not raise the count.
                var hasPraised = db
                    .Log
                    .Any(m => m.UserId == MyContext.CurrentUserId
                        && m.InfoType == DataTypes.Share && m.InfoId == code
                        && m.Action == praiseType);
                if (!hasPraised)
                {
                    db.Log.AddObject(new Data.Log
                    {
                        Id = IdManager.GeneralId(),
                        IP = WebUtils.RequestIP,
                        Referer = Request.UrlReferrer?.ToString(),
                        InfoType = DataTypes.Share, InfoId = code,
                        Time = DateTime.Now,
                        Action = praiseType,
                        UserId = CurrentUserId,
                        IsValid = true
                    });
                    db.SaveChanges();
                }
                // The returned count covers all users' praise logs for the share and is read after
                // the insert.
                int praiseCount = db.Log.Count(m => m.InfoType == DataTypes.Share && m.InfoId == code && m.Action == praiseType);
                return ActionResult.Success(praiseCount);
            }
        }

        /// <summary>
        /// Removes the current user's praise logs for the share with one bulk Delete and then
        /// returns the remaining praise count. Calling it with no praise on record only returns the
        /// count.
        /// </summary>
        public static ActionResult UnPraise()
        {
            var code = FetchCode;
            using (var db = NewDB)
            {
                var praiseType = ActionTypes.Praise;
                db.Log.Delete(m => m.UserId == MyContext.CurrentUserId
                    && m.InfoType == DataTypes.Share && m.InfoId == code
                    && m.Action == praiseType);
                int praiseCount = db.Log.Count(m => m.InfoType == DataTypes.Share && m.InfoId == code && m.Action == praiseType);
                return ActionResult.Success(praiseCount);
            }
        }

        /// <summary>
        /// Stores a comment on the share together with a Comment action log whose Value holds the
        /// comment's Id, and saves both with a single SaveChanges. The new Id, the author's Id and
        /// the author's nickname are returned for display.
        /// </summary>
        public static ActionResult Comment()
        {
            var code = FetchCode;
            var content = RForm["content"];
            using (var db = NewDB)
            {
                var comment = new Comment
                {
                    Id = IdManager.GeneralId(),
                    InfoType = DataTypes.Share,
                    InfoId = code,
                    Content = content,
                    State = InfoStatus.Normal.ToInt(),
                    Time = DateTime.Now,
                    UserId = CurrentUserId,
                    IP = WebUtils.RequestIP
                };
                db.Comment.AddObject(comment);
                db.Log.AddObject(new Data.Log
                {
                    Id = IdManager.GeneralId(),
                    IP = WebUtils.RequestIP,
                    Referer = Request.UrlReferrer?.ToString(),
                    InfoType = DataTypes.Share, InfoId = code,
                    Time = DateTime.Now,
                    Action = ActionTypes.Comment,
                    UserId = CurrentUserId,
                    Value = comment.Id,
                    IsValid = true
                });
                db.SaveChanges();
                return ActionResult.Success(new
                {
                    Id = comment.Id,
                    UserId = CurrentUserId,
                    NickName = CurrentUser.NickName
                });
            }
        }

        /// <summary>
        /// 验证提取密码是否正确
        /// </summary>
        public static ActionResult ValidatePassword()
        {
            var id = Id;//只能是是主码，不能是别名

            var password = RForm["password"];
            using (var db = NewDB)
            {
                //状态、过期、密码的检查与门户的分享页共用
                var share = ShareServiceBase.CheckShare(db, id, password);

                // Echoes the code of the share that CheckShare returned and formats the share URL
                // from it.
                return ActionResult.Success(new
                    {
                        Code = share.FetchCode,
                        ShareUrl = ExString.format(FetchCodeServiceBase.ShareUrlFormat, share.FetchCode)
                    });
            }
        }

        /// <summary>
        /// 向用户发送分享
        /// </summary>
        /// <returns></returns>
        public static ActionResult SendToUsers()
        {
            var code = FetchCode;
            // Names are split on commas with empty entries removed.
            var usernames = (RForm["userNames"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            using (var context = NewDB)
            {
                // Only the share's owner may send it to other users.
                if (!context.Share.Any(s => s.FetchCode == code && s.ShareUserId == CurrentUserId))
                {
                    return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError");
                }

                #region 获取用户Id

                // Each entry may be a login name or a user Id, and both columns are matched
                // against the same list.
                var receivers = context.User.Where(u => usernames.Contains(u.LoginName) || usernames.Contains(u.Id)).Select(u => new { u.Id, u.LoginName }).ToList();
                // When no entry matches, nothing is written.
                if (receivers.Count == 0)
                {
                    return ActionResult.Faild("用户不存在");
                }

                #endregion

                #region 发送

                // Existing targets are loaded so users who already have the share are not added
                // twice; those users are still reported as successes.
                var targets = context.ShareTarget.Where(t => t.FetchCode == code).Select(t => t.ToId).ToArray();
                receivers.Where(r => !targets.Contains(r.Id)).ForEach(receiver => context.ShareTarget.AddObject(new ShareTarget
                {
                    Id = IdManager.GeneralId(),
                    Type = DataTypes.User,
                    ToId = receiver.Id,
                    FetchCode = code
                }));
                context.SaveChanges();
                //未发送成功接收者
                var names = receivers.Select(r => r.LoginName).ToList();
                // An entry fails when it matches neither a found login name nor a found Id. For
                // input alice,u9,bob with only alice found, u9 and bob are reported as failed. The
                // success list holds login names, so entries given by Id appear there under their
                // login name.
                var failUsers = (from i in usernames
                                 where !names.Contains(i) && !receivers.Any(r => r.Id == i)
                                 select i).ToList();

                #endregion

                return ActionResult.Success(new { success = names, fail = failUsers });
            }
        }

        /// <summary>
        /// 获取分享的接收者[1000]
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetTargets()
        {
            var code = FetchCode;

            using (var context = NewDB)
            {
                // Targets are inner-joined to User, so a target with no matching user is left out.
                // At most 1000 rows are returned, and no ordering is applied.
                var users = context.ShareTarget.Where(p => p.FetchCode == code)
                    .Join(context.User, p => p.ToId, u => u.Id, (p, u) => new { id = u.Id, name = u.NickName, loginName = u.LoginName })
                    .Take(1000).ToArray();

                return ActionResult.Success(users);
            }
        }
    }
}
