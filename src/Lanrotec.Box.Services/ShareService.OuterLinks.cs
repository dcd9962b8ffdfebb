/*
 * Serves the web requests around shared files: opening a share, reading file details, setting
 * privacy, listing the caller's shares, issuing outer links, mailing share links, cancelling
 * shares, praise, comments, password checks and target directory trees. Every member is static.
 * Inputs come from the current HTTP request through RequestString, RequestBooleanr, RequestArray
 * and RequestInt, and LanrotecPrincipal.Current identifies the caller. Most methods open a
 * BoxDataEntities context, read or change Shares, SharePaths, OuterLinks, Comments or Praises, and
 * return an ActionResult or a redirect. FetchCode is the one shared input: GetById and
 * SendNotifyMail both read the same fc request value through it.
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
using Lanrotec.Plugs.Mailer;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using Lanrotec.Box.Configuration;
using Lanrotec.Box.Utils;
using SWC = System.Web.Caching;
using Lanrotec.Box.Files;
using Lanrotec.Box.FileConverters;
using EntityFramework.Extensions;

namespace Lanrotec.Box.Services
{
    public partial class ShareService : ServiceBase
    {
        /// <summary>
        /// 分享提取码
        /// </summary>
        public static string FetchCode
        {
            // The HttpRequest indexer looks in the query string, form, cookies and server
            // variables, in that order. It returns null when no fc value is present.
            get { return HttpContext.Current.Request["fc"]; }
        }

        /// <summary>
        /// 根据Id获取分享信息
        /// </summary>
        /// <returns></returns>
        /// <exception cref="LanrotecException" />
        public static ActionResult GetById()
        {
            // The checks run in a fixed order: the share and its creator exist, the creator may
            // keep shares private, then ValidateShare. Every failure ends in a redirect, not a
            // failed result.
            using (var context = BoxDataEntities.GetContext())
            {
                var fetchCode = FetchCode;
                var shareId = RequestString("shareId");
                var isSendSelfLink = RequestBooleanr("isSendSelfLink");
                // Only the creator is selected. A missing share and a share without a creator both
                // give null and the same error redirect.
                var shareUser = (from s in context.Shares where s.Id == shareId select s.Creater).FirstOrDefault();
                if (shareUser == null)
                {
                    return new RedirectResult("/error.htm?message=您提取的文件或文件夹不存在或已被取消！");
                }
                var error = string.Empty;
                // Find returns an entity the context already tracks, or else queries by key. This
                // check covers a creator id that has no row in Users.
                var shareMainUser = context.Users.Find(shareUser.Id);
                if (shareMainUser == null)
                {
                    return new RedirectResult("/error.htm?message=您提取的文件或文件夹不存在或已被取消！");
                }
                // When the creator is not allowed secrecy, the visitor goes to the creator's
                // current box folder and the share is never validated. If that folder is missing,
                // the visitor gets the error page.
                if (!ShareHelper.IsCanSecrecy(shareUser.Id))
                {
                    var boxFile = context.FileInfos.Find(shareMainUser.CurrentBoxId);
                    if (boxFile != null)
                    {
                        return new RedirectResult(PageHelper.GetAccessUrl(boxFile.FullPath));
                    }
                    return new RedirectResult("/error.htm?message=您提取的文件或文件夹不存在或已被取消！");

                }
                // ValidateShare can return a different share id and reports problems through
                // error. On failure error is non-empty, and its text is then passed on in the
                // share URL.
                shareId = ShareHelper.ValidateShare(context, shareId, fetchCode, out error);
                // A self-link request always ends in a redirect back to a share URL. On error the
                // error text takes the share id's place; otherwise the creator id and the
                // validated id are used.
                if (isSendSelfLink)
                {
                    if (string.IsNullOrEmpty(error) == false)
                    {
                        return new RedirectResult(PageHelper.GetShareUrl(error, fetchCode));
                    }
                    return new RedirectResult(PageHelper.GetShareUrl(shareUser.Id, shareId, fetchCode));
                }
                // Outside self links an error still redirects, this time through the overload that
                // takes the creator id and a trailing null.
                if (string.IsNullOrEmpty(error) == false)
                {
                    return new RedirectResult(PageHelper.GetShareUrl(shareUser.Id, error, fetchCode, null));
                }

                //获取分享信息
                var setting = GetShareResult(context, shareId);


                // GetShareFiles returns both the file list and the visitor's permission flags.
                // Each flag is copied onto the setting, so the client gets a single object.
                // costsTop is reset to 0 on every call.
                var files = GetShareFiles(context, shareId);
                setting.files = files.shareFiles;
                setting.isCreated = files.isCreated;
                setting.canView = files.canView;
                setting.canDown = files.canDown;
                setting.canPlush = files.canPush;
                setting.canDel = files.canDel;
                setting.canPraise = files.canPraise;
                setting.canShare = files.canShare;
                setting.canComment = files.canComment;
                setting.canAddFile = files.canAddFile;
                setting.code = files.code;
                setting.costsTop = 0;
                // The conversion check runs only when access is allowed. Otherwise
                // canConvertToView keeps the value GetShareResult gave it. The check uses
                // setting.shareId and FetchCode, which is read again from the request.
                if (setting.accessAllowd)
                {
                    setting.canConvertToView = BoxFileConvertService.HadCovertForView(setting.shareId, FetchCode, LanrotecPrincipal.Current.Id, false);
                }

                return ActionResult.SuccessResult(setting);
            }
        }

        /// <summary>
        /// 获取文件详情
        /// </summary>
        /// <returns></returns>
        public static ActionResult<object> GetFileInfo()
        {
            // ValidateBoxFile runs before any context is opened. Its result decides both the type
            // field and which privacy and power lookups are used.
            var fileId = RequestString("fileId");

            var isBox = ShareHelper.ValidateBoxFile(LanrotecPrincipal.Current.Id, fileId);

            var user = LanrotecPrincipal.Current;
            using (var context = BoxDataEntities.GetContext())
            {
                // The projection runs in the database, with isBox captured as a parameter. For box
                // files type is the extension, or "file" when ExtenName is null; for other files
                // it is always "link".
                var file = context.FileInfos.Where(a => a.Id == fileId).Select(a => new
                {
                    name = a.Creater.UserName,
                    size = a.Size,
                    time = a.CreateTime,
                    type = isBox ? a.ExtenName == null ? "file" : a.ExtenName : "link"
                }).FirstOrDefault();


                // Box files take their privacy from the file and their power from the caller's
                // rights on it. Other files take privacy from the share and always get power 0.
                if (isBox)
                {
                    return ActionResult<object>.SuccessResult(new
                    {
                        file.name,
                        file.size,
                        file.time,
                        file.type,
                        privacy = ShareHelper.GetFilePrivacy(fileId),
                        power = ShareHelper.GetBoxFilePower(user.Id, fileId)
                    });
                }

                return ActionResult<object>.SuccessResult(new
                {
                    file.name,
                    file.size,
                    file.time,
                    file.type,
                    privacy = ShareHelper.GetFilePrivacyFromShare(fileId),
                    power = 0
                });
            }
        }

        /// <summary>
        /// 设置权限
        /// </summary>
        /// <returns></returns>
        public static ActionResult SetPower()
        {
            // One privacy value is applied to a file in every directory that holds it. First it
            // goes to the root of each holding directory that passes ValidateBoxFolder for the
            // caller, then to each holding directory itself.
            var context = BoxDataEntities.GetContext();
            var privacy = (Privacy)RequestInt("privacy");
            var fileId = RequestString("fileId");
            var user = LanrotecPrincipal.Current;
            // ToList loads the rows so the ValidateBoxFolder filter, a plain method call, runs in
            // memory, where LINQ to Entities could not translate it.
            var filePaths = context.FilePaths.Where(a => a.FileId == fileId).ToList();
            var result = filePaths
                .Where(a => ShareHelper.ValidateBoxFolder(user.Id, a.DirectoryId)).Select(a => a.Directory.Root).ToList();

            // Several paths can share one root, and a file can sit in the root itself. SetPath can
            // therefore run more than once for the same directory and file.
            foreach (var rootFolder in result)
            {
                ShareService.SetPath(rootFolder.Id, fileId, privacy);
            }

            foreach (var filepath in filePaths)
            {
                ShareService.SetPath(filepath.DirectoryId, fileId, privacy);
            }

            return ActionResult.SuccessResult();
        }


        /// <summary>
        /// 获取所有分享
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetShares()
        {
            // Every share the caller created is loaded first. The projection below then reads
            // Modifiers and Paths on each loaded entity in memory.
            var query = (from s in BoxDataEntities.Current.Shares where s.Creater.Id == LanrotecPrincipal.Current.Id select s).ToList();
            // Each share is shown through its first path. fileId comes from that path; name is the
            // file name when IsFile is set and the directory name otherwise. The list is sorted
            // newest first by CreateTime.
            var result = query.Select(a => new
            {
                create = a.CreateTime,
                fuck = a.Modifiers.Count,
                shareId = a.Id,
                fileId = a.Paths.First().FileId,
                name = a.Paths.First().IsFile ? a.Paths.First().File.Name : a.Paths.First().Directory.Name
            }).OrderByDescending(a => a.create).ToList();
            return ActionResult.SuccessResult(result);
        }

        /// <summary>
        /// 创建外链
        /// </summary> 
        /// <returns></returns>
        public static ActionResult CreateShareLink()
        {
            // The result is an encoded outer link for a file the caller has shared. The OuterLink
            // row is created on the first request and reused after that.
            var fileId = RequestString("fileId");
            using (var context = BoxDataEntities.GetContext())
            {

                // query stays an IQueryable, so the Contains below becomes a SQL subquery instead
                // of a list in memory.
                var query = context.FilePaths.Where(a => a.FileId == fileId).Select(a => a.DirectoryId);

                // The request is refused when any directory holding the file was created by the
                // caller. Links are only issued for files that sit in other users' directories.
                if (context.Directories.Where(a => query.Contains(a.Id)).Any(a => a.Creater.Id == LanrotecPrincipal.Current.Id))
                {
                    return ActionResult.FailResult("不能获取自己文件夹的外链地址！");
                }

                // An outer link needs an existing share by the caller that contains the file.
                // Without one, the caller is asked to create a share first.
                var share = context.Shares.FirstOrDefault(a => a.Paths.Any(p => p.FileId == fileId) && a.CreaterId == LanrotecPrincipal.Current.Id);
                if (share == null) return ActionResult.FailResult("请先创建分享链接！");
                // The first outer link for this user and file is reused, so repeated calls return
                // the same id.
                var outerLink = context.OuterLinks.FirstOrDefault(a => a.UserId == LanrotecPrincipal.Current.Id && a.FileId == fileId);
                if (outerLink == null)
                {
                    // The id is a GUID with its dashes removed, which leaves 32 hex characters.
                    // AccessCount starts at 0.
                    outerLink = new OuterLink()
                    {
                        Id = Guid.NewGuid().ToString().Replace("-", ""),
                        ShareId = share.Id,
                        AccessCount = 0,
                        FileId = fileId,
                        UserId = LanrotecPrincipal.Current.Id
                    };
                    BoxDataEntities.Current.OuterLinks.Add(outerLink);
                    BoxDataEntities.Current.SaveChanges();
                }
                // The access is logged on every call, whether the link is new or reused. The outer
                // link id is used as the log id.
                system_accessLog alog = new system_accessLog() { Id = outerLink.Id, AccessType = FileAccessType.OuterLinkView, AccessDesc = "获取文件外链地址", FileId = fileId, UserId = LanrotecPrincipal.Current.Id };
                FileAccessHelper.Log(alog);
                // The client receives only the encoded form of the outer link id, under the key
                // ol.
                var jia = FileService.EncodeFileAccessUrl(outerLink.Id);
                return ActionResult.SuccessResult(new { ol = jia });
            }
        }


        /// <summary>
        /// 发送分享邮件
        /// </summary>
        /// <returns></returns>
        public static ActionResult SendNotifyMail()
        {
            // A share URL is built from the request id, FetchCode and the self-link flag, then
            // mailed to every given address. The returned mail status is mapped to a message.
            var canSecrecy = ShareHelper.IsCanSecrecy(LanrotecPrincipal.Current.Id);
            var isSendSelfLink = RequestBooleanr("isSendSelfLink");
            var url = PageHelper.GetShareUrl(RequestString("id"), FetchCode, isSendSelfLink);
            var email = RequestArray("email");
            var title = RequestString("title");
            var content = RequestString("content");
            // The password is shown only when the caller may use secrecy, psw is non-empty and
            // isPassword is true. For example, secrecy allowed, psw "x" and isPassword false give
            // false.
            var isPassword = canSecrecy == false || Argument.IsEmptyOrNull(RequestString("psw")) ? false : RequestBooleanr("isPassword");
            var subject = string.Empty;
            // The subject is the caller's Mailer name followed by the share phrase. When a title
            // is given, it appears quoted between the two.
            if (Argument.IsEmptyOrNull(title))
            {
                subject = LanrotecPrincipal.Current.Mailer + "和您分享了文件";
            }
            else
            {
                subject = LanrotecPrincipal.Current.Mailer + "“" + title + "”和您分享了文件";
            }
            // The values go in this order: encoded subject, sender name, encoded content, encoded
            // title, bracketed title, URL, password style, encoded password. The seventh value is
            // CSS: "display:none;" hides the password part and a non-breaking space leaves it
            // shown. An empty title puts the default label in brackets; a null title gives empty
            // brackets.
            string[] values = new string[] {
                    HttpUtility.HtmlEncode(subject), LanrotecPrincipal.Current.Mailer, HttpUtility.HtmlEncode(content), HttpUtility.HtmlEncode(title), HttpUtility.HtmlEncode("【" + (title == "" ? "我的文件" : title) + "】"), url, isPassword ? "&nbsp;" : "display:none;", HttpUtility.HtmlEncode(RequestString("psw"))
                 };

            // Each listed failure status has its own message. A status not listed falls through to
            // success.
            var status = MailerHelper.SendMail(email, subject, MailTemplateType.SendShareTemplate, values);
            if (status == MailStatus.Success)
            {
                return ActionResult.SuccessResult();
            }

            if (status == MailStatus.QuotaExceededException)
            {
                return ActionResult.FailResult("您今天的邮件已经超过限额");
            }

            if (status == MailStatus.SmtpFailureException)
            {
                return ActionResult.FailResult("邮件发送额度不足或邮箱域名暂时不支持");
            }

            if (status == MailStatus.NotVerifiedException)
            {
                return ActionResult.FailResult("邮件地址格式略有不符");
            }

            if (status == MailStatus.OtherException)
            {
                return ActionResult.FailResult("邮件服务器出现错误 请稍后再试");
            }

            if (status == MailStatus.NoMembershipException)
            {
                return ActionResult.FailResult("邮件没有会员资格");
            }

            return ActionResult.SuccessResult();
        }




        /// <summary>
        /// The first path of the given share picks a file and directory pair. Every share whose
        /// paths match both is removed, along with the caller's outer links for those shares, their
        /// share files, their comments and the matching box share paths.
        /// </summary>
        public static ActionResult CancelAll()
        {
            var shareId = RequestString("shareId");
            LanrotecPrincipal current = LanrotecPrincipal.Current;
            using (var context = BoxDataEntities.GetContext())
            {
                // Only the first path of the share is used. Its FileId and DirectoryId identify
                // what gets cancelled.
                var sharePath = context.SharePaths.FirstOrDefault(a => a.ShareId == shareId);

                if (sharePath == null)
                {
                    return ActionResult.FailResult("外链已经取消，请联系您的好友！");
                }

                // The method stops if another user's share covers the same file or the same
                // directory. This check matches on either one, while the shares removed below must
                // match both.
                if (context.SharePaths.Any(a => a.Share.CreaterId != current.Id && (a.FileId == sharePath.FileId || a.DirectoryId == sharePath.DirectoryId)))
                {
                    return ActionResult.FailResult("其它用户已经取代当前分享，请立即重新获取外链！");
                }

                // shareIds is a query that has not run yet, so each filter below runs it again in
                // the database. The Shares rows it reads are only deleted at the very end.
                var shareIds = context.Shares.Where(a => a.Paths.Any(p => p.FileId == sharePath.FileId && p.DirectoryId == sharePath.DirectoryId)).Select(a => a.Id);

                var shareFiles = context.ShareFiles.Where(a => shareIds.Contains(a.ShareId));
                var outerLinks = context.OuterLinks.Where(a => a.UserId == current.Id && shareIds.Contains(a.ShareId));

                // The dependent rows go first and are saved one step at a time. The shares
                // themselves are removed last.
                context.OuterLinks.RemoveRange(outerLinks);
                context.SaveChanges();
                context.ShareFiles.RemoveRange(shareFiles);
                context.SaveChanges();

                RemoveComments(context, shareIds);
                var boxs = context.BoxSharePaths.Where(a => a.BoxShare.Paths.Any(p => p.FileId == sharePath.FileId && p.DirectoryId == sharePath.DirectoryId)).ToList();
                context.BoxSharePaths.RemoveRange(boxs);
                context.SaveChanges();
                // Delete from EntityFramework.Extensions issues a batch delete in the database. It
                // loads no entities and does not need SaveChanges.
                context.Shares.Where(a => shareIds.Contains(a.Id)).Delete();
                return ActionResult.SuccessResult();
            }
        }

        /// <summary>
        /// 点赞
        /// </summary>
        /// <returns></returns>
        public static ActionResult Praise()
        {
            // Each call adds a new Praise row, so repeated calls by one user add several. A praise
            // from anyone other than the creator is also logged against the file of the share's
            // first path.
            using (var context = BoxDataEntities.GetContext())
            {
                var current = LanrotecPrincipal.Current;
                var shareId = RequestString("shareId");
                var share = context.Shares.Find(shareId);
                if (share == null)
                {
                    return ActionResult.FailResult("您查看的文件不存在或已被取消外链！");
                }
                if (share.CreaterId != current.Id)
                {
                    system_accessLog log = new system_accessLog()
                    {
                        AccessDesc = "点赞",
                        AccessType = FileAccessType.Praise,
                        FileId = share.Paths.FirstOrDefault().FileId,
                        UserId = LanrotecPrincipal.Current.Id
                    };
                    FileAccessHelper.Log(log);
                }
                share.Praises.Add(new Praise()
                {
                    Id = Guid.NewGuid().ToString().Replace("-", ""),
                    UserId = current.Id,
                    CreateTime = DateTime.Now
                });
                context.SaveChanges();
                return ActionResult.SuccessResult();
            }
        }

        /// <summary>
        /// 取消点赞
        /// </summary>
        /// <returns></returns>
        public static ActionResult UnPraise()
        {
            // At most one of the caller's praises on the share is removed per call. When there is
            // none, the method still reports success.
            var current = LanrotecPrincipal.Current;
            using (var context = BoxDataEntities.GetContext())
            {
                var shareId = RequestString("shareId");
                var cp = context.Praises.FirstOrDefault(a => a.UserId == current.Id && a.ShareId == shareId);
                if (cp != null)
                {
                    context.Praises.Remove(cp);
                    context.SaveChanges();
                }
                return ActionResult.SuccessResult();

            }

        }

        /// <summary>
        /// 提交评论
        /// </summary>
        /// <returns></returns>
        public static ActionResult Comment()
        {
            // For a caller who is not the creator, the kind of comment is logged first. A new
            // comment is stored only when cc is non-empty, and it is returned with names loaded
            // for display.
            using (var context = BoxDataEntities.GetContext())
            {
                var commentId = RequestString("commentId");
                var current = LanrotecPrincipal.Current;
                var shareId = RequestString("shareId");
                var comment = RequestString("cc");
                var prevCommentId = RequestString("prevCommentId");
                var commentUserId = RequestString("commentUserId");


                var share = context.Shares.Find(shareId);


                if (share != null)
                {
                    if (share.CreaterId != current.Id)
                    {
                        system_accessLog log = new system_accessLog();
                        // The log kind follows commentId. An empty id means a new comment.
                        // Otherwise the target comment's CommentsCount decides: 0 means a reply to
                        // a comment, above 0 a reply to a reply.
                        if (Argument.IsEmptyGuid(commentId))
                        {
                            log.AccessDesc = "评论";
                            log.AccessType = FileAccessType.Comment;
                        }
                        else
                        {
                            var c = context.Comments.Find(commentId);
                            if (c.CommentsCount == 0)
                            {
                                log.AccessDesc = "回复评论";
                                log.AccessType = FileAccessType.ReComment;
                            }
                            else
                            {
                                log.AccessDesc = "回复回复";
                                log.AccessType = FileAccessType.ReReComment;
                            }
                        }

                        log.FileId = share.Paths.FirstOrDefault().FileId;
                        log.UserId = LanrotecPrincipal.Current.Id;
                        FileAccessHelper.Log(log);
                    }
                }
                else
                {
                    return ActionResult.FailResult("您查看的文件不存在或已被取消外链！");
                }

                // When the content is empty, nothing is stored and an empty success is returned.
                // The access log above has already been written by then.
                if (Argument.IsEmptyOrNull(comment) == false)
                {
                    // commentId is overwritten with the new id, so the incoming value is only used
                    // for the log choice above.
                    commentId = Guid.NewGuid().ToString().Replace("-", "");
                    var obj = new Comment()
                    {
                        CommentsCount = 0,
                        Content = comment,
                        CreateTime = DateTime.Now,
                        Id = commentId,
                        UserId = LanrotecPrincipal.Current.Id,
                        PrevCommentId = prevCommentId,
                        CommentUserId = Argument.IsEmptyGuid(commentUserId) ? null : commentUserId
                    };

                    // A reply raises the parent's CommentsCount by one, saved in the same
                    // SaveChanges as the new comment. If the parent is not found, that step is
                    // skipped.
                    if (Argument.IsEmptyGuid(prevCommentId) == false)
                    {
                        var prevComment = context.Comments.Find(prevCommentId);
                        if (prevComment != null)
                        {
                            prevComment.CommentsCount += 1;
                        }

                    }
                    // The comment is added both to the Comments set and to the share's collection,
                    // so its link to the share is stored on save.
                    context.Comments.Add(obj);
                    share.Comments.Add(obj);
                    context.SaveChanges();
                    //新建的评论未加载评论人与被回复人
                    context.Entry(obj).Reference(a => a.Creater).Load();
                    context.Entry(obj).Reference(a => a.CommentUser).Load();
                    // The time uses hh, a 12-hour clock without an AM/PM marker, so 14:05 is shown
                    // as 02时05分.
                    return ActionResult.SuccessResult(
new
{
    createTime = obj.CreateTime.ToString("yyyy年MM月dd日 hh时mm分"),
    id = obj.Id,
    cc = obj.CommentUser == null ? null : new { name = obj.CommentUser.UserName },
    content = obj.Content,
    user = new { name = obj.Creater.UserName, photo = obj.Creater.Photo, id = obj.UserId }
}
);
                }
                return ActionResult.SuccessResult();
            }
        }



        /// <summary>
        /// 验证密码
        /// </summary>
        /// <returns></returns>
        /// <exception cref="LanrotecException" />
        public static ActionResult ValidatePassword()
        {
            // The check passes when the share has no password (null or empty) or when the posted
            // password equals it exactly. On success, a token built from the share id is written
            // to a cookie.
            var shareId = RequestString("shareId");
            var password = RequestString("password");
            var keepLogin = RequestBooleanr("keepLogin");

            var sharePassword = ServiceFactory<ShareService>.Instance.GetSharePassword(shareId);

            if (string.IsNullOrEmpty(sharePassword) == true || sharePassword == password)
            {
                var token = FetchCodeHelper.BuildToken(shareId);

                // With keepLogin the token is kept for 7 days; otherwise TimeSpan.Zero is passed.
                CookieHelper.WriteUserCookie(keepLogin ? TimeSpan.FromDays(7) : TimeSpan.Zero, token);

                return ActionResult.SuccessResult();
            }
            return ActionResult.FailResult("您输入的密码不正确！");
        }
        /// <summary>
        /// The given files are mailed as a share link to a list of addresses. If any files are left
        /// to share, a new anonymous share is created for them; otherwise the caller's newest share
        /// on those files is reused.
        /// </summary>
        public static ActionResult SendToUsers()
        {
            var fileIds = RequestArray("fileIds");
            var emails = RequestArray("emails");
            var memo = RequestString("memo");

            using (var context = BoxDataEntities.GetContext())
            {
                // Both of these are still queries. The remote ids are directories that hold the
                // files but were created by someone else.
                var directoryIds = context.FilePaths.Where(a => fileIds.Contains(a.FileId)).Select(a => a.DirectoryId);
                var remoteDirectoryIds = context.Directories.Where(a => directoryIds.Contains(a.Id) && a.Creater.Id != LanrotecPrincipal.Current.Id).Select(a => a.Id);
                IEnumerable<string> identity = null; ;
                if (remoteDirectoryIds.Any())
                {
                    // identity lists files in those remote directories that were shared to the
                    // caller. They are taken out of the set to share below.
                    identity = context.ShareFiles.Where(a => a.ShareUser.Id == LanrotecPrincipal.Current.Id && remoteDirectoryIds.Contains(a.DirectoryId)).Select(a => a.FileId);
                }


                // The requested ids are kept, minus every file that sits in a directory created by
                // another user. For example, fileIds {A,B} with B only in another user's folder
                // gives {A}.
                var shareFileIds = fileIds.Except(context.FilePaths.Where(a => fileIds.Contains(a.FileId) && a.Directory.CreaterId != LanrotecPrincipal.Current.Id).Select(a => a.FileId));

                if (identity != null)
                {
                    // When identity exists, the result is turned into a list once, so Any and
                    // CreateShareInfo below do not run the queries again.
                    shareFileIds = shareFileIds.Except(identity).ToList();
                }
                ShareInfo result;
                if (shareFileIds.Any())
                {
                    var shareId = ServiceFactory<ShareService>.Instance.CreateShareInfo(shareFileIds, new ShareSetting
                    {
                        anonymous = true,
                        shareContent = memo,
                        secrecy = false
                    });
                    result = ServiceFactory<ShareService>.Instance.GetShareInfo(shareId, false);

                }
                else
                {
                    // With nothing new to share, the newest share by the caller that touches any
                    // of the files supplies the id. If there is no such share, shareId is null.
                    var now = DateTime.Now;
                    result = new ShareInfo();
                    result.shareId = context.Shares.Where(a => a.Paths.Any(p => fileIds.Contains(p.FileId)) && a.CreaterId == LanrotecPrincipal.Current.Id).OrderByDescending(a => a.CreateTime)
                    .Select(a => a.Id).FirstOrDefault();
                    result.web = PageHelper.GetUrl("ShareWeb");
                    result.fetchCode = FetchCodeHelper.BuildToken(result.shareId);
                    result.mailer = LanrotecPrincipal.Current.Mailer;
                    result.title = LanrotecPrincipal.Current.Mailer + "上传了文件";
                    result.createTime = now;
                }

                emails.DistinctEx();
                // The array is built in two steps. Only arr[1] and arr[2] carry over into the
                // final array: arr[1] is the sender name with spaces turned into &nbsp; plus the
                // account in grey, and arr[2] is the memo.
                string[] arr = new string[] { result.title, result.mailer, string.Empty, string.Empty };
                arr[2] = memo;
                arr[3] = string.Empty;

                arr[1] = LanrotecPrincipal.Current.Mailer.Replace(" ", "&nbsp;") + "<span style=\"color:#9E9E9E\">(" + LanrotecPrincipal.Current.Account + ")</span>";
                // The values use the same positions as in SendNotifyMail. The password part is
                // hidden and empty, and the link is the share web address with shareId and fc
                // added.
                arr = new string[] {
                    result.title, arr[1], arr[2], arr[3], "【全部文件】", result.web + "?shareId=" + result.shareId + "&fc=" + result.fetchCode, "display:none;", string.Empty
                };
                // The mail status is not checked; the method returns success either way.
                MailerHelper.SendMail(emails.ToArray(), arr[0], MailTemplateType.SendShareTemplate, arr);
                return ActionResult.SuccessResult();
            }
        }
        public static ActionResult GetTargets()
        {
            var context = BoxDataEntities.GetContext();
            // A directory id that matches nothing leaves directory null. The directory's Creater
            // is read further down.
            var directory = context.Directories.Find(RequestString("directoryId")); ;
            var shareId = RequestString("shareId");
            var superAdmin = LanrotecPrincipal.Current.Account == LanrotecEnvironment.AppConfiguration.Setting.SuperAdministrator;
            var userId = LanrotecPrincipal.Current.Id;

            if (context.Paths.Any(a => a.Path == "\\" + userId + "\\Applications" && a.DirectoryId == directory.Id))
            {
                return ActionResult.AccessSuccessResult();
            }

            // For the creator, the prefix is the Applications path plus a backslash and shareId,
            // which narrows the tree to that share's subfolder. For anyone else it ends with a
            // bare backslash and covers every folder below Applications. Single throws unless
            // exactly one root folder is named Applications.
            var directories = from p in context.Paths
                              where p.Path.StartsWith(directory.Creater.Root.RootFolders.Single(a => a.Name == "Applications")
                              .Path + "\\" + (userId == directory.CreaterId ? shareId : string.Empty))
                              select p.Directory;
            DirectoryTree dir;
            // The creator gets the overload with extra arguments and keeps the default tree name.
            // For anyone else the name depends on the caller's account: the configured super
            // administrator gets a fixed caption, and other callers see the directory creator's
            // user name.
            if (userId == directory.CreaterId)
            {
                dir = DirectoryService.GetDirectoryTree(directories, shareId, null, true);
            }
            else
            {
                dir = DirectoryService.GetDirectoryTree(directories, shareId);

                if (superAdmin)
                {
                    dir.name = "超级管理员分享的文件";
                }
                else
                {
                    dir.name = directory.Creater.UserName + "的文件";
                }

            }
            return ActionResult.SuccessResult(dir);
        }
    }
}
