/*
 * Web service actions for shared files: reading and creating share links, listing the current
 * user's shares, setting share permissions, sending share notices by email or push message, and
 * recording praise and comments. Each action reads its arguments from _context.Params and works on
 * the current user from _context.User. Each opens its own BoxDataEntities context and disposes it
 * before returning. Most share actions first check that the share exists, is Active and has not
 * passed ExpiresDate, and answer Share_NotFound otherwise. Praise and Comment save the user's
 * action first and then apply a bonus through BoxManager, choosing an anonymous bonus type when
 * the ticket came from a link.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using EntityFramework.Extensions;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.DAL;
using Lanrotec.Box.Core.Models;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.ObjectModel;
using Lanrotec.Box.Data;
using Lanrotec.Opration;
using System.Data.Objects.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using Lanrotec.Core;
using Lanrotec.Core.Compare;
using Lanrotec.Core.Net;
using Lanrotec.Framework.Utility;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// Static service class; every action shares the request state held in _context.
    /// </summary>
    public class ShareService : ServiceBase
    {
        /// <summary>
        /// 获取文件提取码
        /// </summary>
        public static string FetchCode
        {
            // Builds a random seed from four cryptographic bytes and hands it to GenNumberCode.
            get
            {
                // Base used to size the seed range: 10 to the 4th power gives 10000.
                const int pools = 10;
                double seed;
                using (var rng = new RNGCryptoServiceProvider())
                {
                    var bytes = new byte[4];
                    rng.GetBytes(bytes);
                    // The unsigned 32-bit value is reduced modulo 10000, so the seed always falls
                    // in 0..9999; for example 4294967295 % 10000 gives 7295.
                    seed = BitConverter.ToUInt32(bytes, 0) % (uint)Math.Pow(pools, 4);
                }
                // The loop body returns on its first pass, so GenNumberCode is called exactly once
                // per read.
                while (true)
                {
                    return GenNumberCode((int)seed);
                }
            }
        }

        /// <summary>
        /// 按Id获取分享
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetById()
        {
            #region 合法性检测

            // Access is checked before any share data is loaded, and any result other than Sucess
            // is passed back to the caller unchanged.
            var result = CheckLegalAccess();
            if (result != ActionResult.Sucess)
                return result;

            #endregion

            #region 获取分享对象数据

            // Share lookup and shaping are done by GetShare, which runs only after the access
            // check passes.
            return GetShare();

            #endregion
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <returns></returns>
        public static ActionResult<object> GetFileInfo()
        {
            #region 请求参数

            // File Id whose display name is looked up; it is echoed back in both replies.
            var fileId = _context.Params.GetString("fileid");

            #endregion

            using (var entities = new BoxDataEntities())
            {
                // Only Id and DisplayName are projected, so the full file row is not loaded.
                var info = entities.File.Where(f => f.Id == fileId)
                    .Select(f => new { f.Id, f.DisplayName })
                    .FirstOrDefault();
                // A missing file is not an error result: the reply is a normal result with valid =
                // false and an empty path.
                if (info == null)
                {
                    //文件不存在
                    return new ActionResult<object>(new { valid = false, path = string.Empty, fileId = fileId });
                }
                return new ActionResult<object>(new { valid = true, path = info.DisplayName, fileId = fileId });
            }
        }

        /// <summary>
        /// 设置分享权限
        /// </summary>
        /// <returns></returns>
        [Pass(new[] { "00000000-CB00-0000-1000-000000000010" })]
        public static ActionResult SetPower()
        {
            #region 请求参数

            // Id of the share whose permissions are replaced.
            var shareId = _context.Params.GetString("shareid");
            // The five permission values are read as integers; impower is also stored separately
            // as the share's preview setting.
            var impower = _context.Params.GetInt("impower");
            var mpower = _context.Params.GetInt("mpower");
            var cpower = _context.Params.GetInt("cpower");
            var upower = _context.Params.GetInt("upower");
            var dpower = _context.Params.GetInt("dpower");

            #endregion

            #region 业务逻辑

            using (var entities = new BoxDataEntities())
            {
                // Shares that do not exist, are not Active, or have an ExpiresDate in the past all
                // give the same Share_NotFound error.
                var share = entities.Share.Where(s => s.Id == shareId).FirstOrDefault();
                if (share == null) { return ActionResult.FalseResult(Error.Share_NotFound); }
                if ((share.State != (int)ShareState.Active) || (share.ExpiresDate != null && share.ExpiresDate < DateTime.Now)) { return ActionResult.FalseResult(Error.Share_NotFound); }
                // The five values are combined into the single Power field by
                // LanrotecUtility.SetPower, and the previous value is overwritten.
                share.Power = LanrotecUtility.SetPower(impower, mpower, cpower, upower, dpower);
                share.Preview = impower;
                entities.Update(share);
                entities.SaveChanges();
            }

            #endregion

            return ActionResult.Sucess;
        }

        /// <summary>
        /// 获取全部所属对象的分享对象数据
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetShares()
        {
            #region 请求信息
            // offset is a page index, not a row count: offset 2 with limit 20 skips 40 rows.
            var offset = _context.Params.GetInt("offset");
            var limit = _context.Params.GetInt("limit");
            #endregion

            using (var entities = new BoxDataEntities())
            {
                // Shares the current user owns and also has a Person row for. A share qualifies
                // when it is Active and unexpired, when it is Cancelled but not yet past its
                // expiry date, or when it is Cancelled with no expiry and the user still has a
                // Power above 0.
                var selfShares = (from persion in entities.Person
                                  join s in entities.Share on persion.ShareId equals s.Id
                                  join f in entities.File on s.FileId equals f.Id
                                  where persion.UserId == _context.User.Id && s.OwnerId == _context.User.Id
                                  && (
                            (s.State == (int)ShareState.Active && (s.ExpiresDate == null || s.ExpiresDate >= DateTime.Now))
                            || (s.State == (int)ShareState.Cancel && s.ExpiresDate != null && s.ExpiresDate >= DateTime.Now)
                            || (s.State == (int)ShareState.Cancel && s.ExpiresDate == null && persion.Power > 0)
                        )
                                  orderby s.CreateDate descending
                                  select new ShareInfo
                                  {
                                      // Where the user's Power is 0, FileId and Password are
                                      // hidden as null and CreateDate is set to DateTime.MinValue,
                                      // so these rows sort last.
                                      Id = s.Id,
                                      FileId = persion.Power == 0 ? null : persion.FileId,
                                      Follow = persion.Follow,
                                      Name = s.Name,
                                      AccessCode = s.AccessCode,
                                      Authority = s.Authority,
                                      ControlStrategy = s.ControlStrategy,
                                      CreateDate = persion.Power == 0 ? DateTime.MinValue : s.CreateDate,
                                      ExpiresDate = s.ExpiresDate,
                                      OwnerId = s.OwnerId,
                                      Password = persion.Power == 0 ? null : s.Password,
                                      State = s.State,
                                      Preview = s.Preview,
                                      Power = persion.Power,
                                      Comment = persion.Comment,
                                      Praised = persion.Praised,
                                  });

                // Shares owned by other users that the current user received. Each needs a Power
                // above 0 and either an unexpired ExpiresDate, or no expiry and a real CreateDate.
                var shareOthers = (from p in entities.Person
                                   join s in entities.Share on p.ShareId equals s.Id
                                   join f in entities.File on s.FileId equals f.Id
                                   where p.UserId == _context.User.Id && s.OwnerId != _context.User.Id
                                   && (
                            (s.ExpiresDate != null && p.Power > 0 && s.ExpiresDate >= DateTime.Now)
                            || (s.ExpiresDate == null && p.Power > 0 && s.CreateDate != DateTime.MinValue)
                        )
                                   orderby s.CreateDate descending
                                   select new ShareInfo
                                   {
                                       // Uses the same projection as the own-share query so that
                                       // the two result sets can be joined with Union.
                                       Id = s.Id,
                                       FileId = p.Power == 0 ? null : p.FileId,
                                       Name = s.Name,
                                       Follow = p.Follow,
                                       AccessCode = s.AccessCode,
                                       Authority = s.Authority,
                                       ControlStrategy = s.ControlStrategy,
                                       CreateDate = p.Power == 0 ? DateTime.MinValue : s.CreateDate,
                                       ExpiresDate = s.ExpiresDate,
                                       OwnerId = s.OwnerId,
                                       Password = p.Power == 0 ? null : s.Password,
                                       State = s.State,
                                       Preview = s.Preview,
                                       Power = p.Power,
                                       Comment = p.Comment,
                                       Praised = p.Praised,
                                   });

                //两部分合并后再排序、分页
                var shares = selfShares.Union(shareOthers).OrderByDescending(s => s.CreateDate).Skip(offset * limit).Take(limit).ToList();


                #region 关注

                // Adds a follow, comment or praise count to each share on the current page only,
                // depending on the user's Follow setting; shares with any other Follow value get
                // no count.
                foreach (var s in shares)
                {
                    if (s.Follow == FollowType.Follow)
                    {
                        // Counts Follow rows for the share's file; that file is null when the
                        // user's Power is 0.
                        var sfilecount = entities.Follow.Count(f => f.FileId == s.FileId);
                        s.FollowCount = sfilecount.ToString();
                        // Large counts are shortened by integer division: 1500 gives "1k", 9999
                        // gives "9k", and 12345 gives "1w"; values below 1000 stay as plain
                        // digits.
                        if (sfilecount >= 1000 && sfilecount < 10000)
                        {
                            s.FollowCount = sfilecount / 1000 + "k";
                        }
                        else if (sfilecount >= 10000)
                        {
                            s.FollowCount = sfilecount / 10000 + "w";
                        }
                    }
                    else if (s.Follow == FollowType.Post)
                    {
                        // The same shortening as above, applied to the number of comments on the
                        // file.
                        var pfilecount = entities.Comment.Count(f => f.FileId == s.FileId);
                        s.FollowCount = pfilecount.ToString();
                        if (pfilecount >= 1000 && pfilecount < 10000)
                        {
                            s.FollowCount = pfilecount / 1000 + "k";
                        }
                        else if (pfilecount >= 10000)
                        {
                            s.FollowCount = pfilecount / 10000 + "w";
                        }
                    }
                    else if (s.Follow == FollowType.Praise)
                    {
                        // The same shortening as above, applied to the number of praise rows on
                        // the file.
                        var ppfilecount = entities.Praise.Count(f => f.FileId == s.FileId);
                        s.FollowCount = ppfilecount.ToString();
                        if (ppfilecount >= 1000 && ppfilecount < 10000)
                        {
                            s.FollowCount = ppfilecount / 1000 + "k";
                        }
                        else if (ppfilecount >= 10000)
                        {
                            s.FollowCount = ppfilecount / 10000 + "w";
                        }
                    }
                }
                #endregion
                // The reply is the paged list of ShareInfo objects with their counts filled in.
                return new ActionResult(shares);
            }
        }

        /// <summary>
        /// 创建分享链接
        /// </summary>
        /// <returns></returns>
        [Pass(new[] { "00000000-CB00-0000-1000-000000000010" })]
        public static ActionResult CreateShareLink()
        {
            #region 请求参数

            // Default link template; {0} receives the share's AccessCode and {1} the share Id.
            var format = "/Share/Fetch/{0}/{1}";
            var id = _context.Params.GetString("id");
            try
            {
                // The configured path replaces the default when it exists. Any exception while
                // reading it, such as a missing node, is swallowed and the default is kept.
                format = _context.Config.GetNode("/app_config/share/path").InnerText;
            }
            catch { }

            #endregion

            #region 业务逻辑

            using (var entities = new BoxDataEntities())
            {
                // A link is built only for a share that exists, is Active and is unexpired; any
                // other case gives Share_NotFound.
                var share = entities.Share.FirstOrDefault(s => s.Id == id);
                if (share == null) { return ActionResult.FalseResult(Error.Share_NotFound); }
                if (share.State != (int)ShareState.Active || (share.ExpiresDate != null && share.ExpiresDate < DateTime.Now)) { return ActionResult.FalseResult(Error.Share_NotFound); }
                // With the default template, AccessCode "ab12" and Id "42" give
                // "/Share/Fetch/ab12/42".
                var url = string.Format(format, share.AccessCode, id);
                // API callers get an absolute URL with the configured server host in front; other
                // callers get the relative path.
                url = _context.IsApi ? _context.Config.GetNode("/app_config/server/host").InnerText + url : url;
                return new ActionResult(new { url });
            }
        }
            #endregion

        /// <summary>
        /// 发送分享邮件
        /// </summary>
        /// <returns></returns>
        public static ActionResult SendNotifyMail()
        {
            #region 请求参数

            // Each detail holds one recipient address, a user name, a file path and message
            // content.
            var details = _context.Params.Get<IEnumerable<EmailArg>>("details");
            // Collected addresses.
            string[] emailarr = details.Select(d => d.Email).ToArray();
            // The sender label in the subject is the first non-empty user name found among the
            // details.
            var userNameArr = details.Select(d => d.UserName);
            var userName = "";
            if (userNameArr != null)
                userName = userNameArr.FirstOrDefault(u => String.IsNullOrEmpty(u) == false);

            // Every detail's path becomes a "{$fileobjects}" replacement, and the whole set is
            // passed with every mail, not just with the mail for its own detail.
            var objectives = details.SelectMany(d =>
            {
                return new []{
                                new {
                                    key = "{$fileobjects}",
                                    val = d.Path
                                }
                            };
            }).ToArray();

            #endregion

            #region 匹配和验证
            var emailexp = new Regex(@"(?i)^\s*[\w-]+(?:\.[\w-]+)*@[a-z0-9-]+(?:\.[a-z0-9-]+)+\s*$");
            var emails = details.Select(d => d.Email);

            // If no address matches, no mail is attempted and the result is SendMailFail.
            if (emails.Any(email => emailexp.IsMatch(email)))
            {
                var success = false;
                foreach (var detail in details)
                {
                    // Details with an invalid address are skipped entirely.
                    if (emailexp.IsMatch(detail.Email))
                    {
                        // The content template is read from disk again for each recipient.
                        try
                        {
                            #region 邮件替换模版

                            // Loads the HTML template and inserts the HTML-encoded user content at
                            // "{$sendmailcontent}".
                            var contentTemplate = System.IO.File.ReadAllText(_context.HttpContext.Server.MapPath("/email/content.html"));
                            var content = new StringBuilder();


                            content = content.Append(HttpUtility.HtmlEncode(detail.Content));


                            contentTemplate = contentTemplate.Replace("{$sendmailcontent}",
                                                                      content.ToString());
                            // The detail's raw content is replaced by the filled template, and the
                            // mail is sent from that.
                            detail.Content = contentTemplate;

                            #endregion
                        }
                        catch { success = false; }
                    }
                    else
                        continue;
                    // If the template step threw, the mail is still sent with the detail's
                    // original content.
                    var sendMailResult = BoxManager
					.BonusSendMail(detail.Content, "[Box邮件]"+userName, new[] { detail.Email }, objectives);
                // success ends up holding the outcome of the last valid address processed, so an
                // earlier failure followed by a later success still returns Sucess.
                if (!sendMailResult)
                    {
                        success = false;
                        continue;
                    }
                    success = true;
                }

                // The result is Sucess only when the last send attempt succeeded.
                if (success)
                {
                    return ActionResult.Sucess;
                }
                return new ActionResult(Error.SendMailFail);
            }
            #endregion

            // Reached only when no address in the request passes the check.
            return ActionResult.FalseResult(Error.SendMailFail);
        }

        /// <summary>
        /// 向用户发送分享
        /// </summary>
        /// <returns></returns>
        public static ActionResult SendToUsers()
        {
            #region 请求参数

            // Each entry is matched against both user names and numeric user Ids.
            var usernames = _context.Params.GetArray("userNames").Select(t => t as string);

            // 是否重新发送到存在的接收者
            var reSendOnExists = _context.Params.GetBool("reSendOnExists");

            #endregion

            #region 获取用户Id

            // Receivers are built from matching User rows, and their Token is set from the user's
            // DefaultWork.
            List<Receiver> receivers;
            var ids = new List<int>();
            // Entries that parse as integers are also tried as user Ids; "105" matches both the
            // user named "105" and the user whose Id is 105.
            foreach (var name in usernames)
            {
                int userId;
                if (int.TryParse(name, out userId))
                    ids.Add(userId);
            }
            using (var entities = new BoxDataEntities())
            {
                receivers = entities.User.Where(u => usernames.Contains(u.UserName)
                    || ids.Contains(u.Id)).Select(u =>
                    new Receiver
                        {Name = u.UserName, DisplayName = (u.DisplayName == null) ? null : u.DisplayName, Token = u.DefaultWork.ToString()}).ToList();
            }

            #endregion

            // If no user matches at all, User_NotFound is returned and nothing is pushed.
            if (receivers.Count == 0)
            {
                return new ActionResult(Error.User_NotFound);
            }

            #region 生成发送成功的人

            // Receivers' user names make up the success list.
            var names = receivers.Select(r => r.Name).ToList();

            #endregion

            #region 发送消息

            // Share Id; when the share exists, its FileId takes the place of the fileid parameter.
            var value = _context.Params.GetString("id");
            var fileId = _context.Params.GetString("fileid");

            using (var entities = new BoxDataEntities())
            {
                var share = entities.Share.FirstOrDefault(s => s.Id == value);
                if (share != null)
                {
                    fileId = share.FileId;
                }
            }
            //发送
            receivers.ForEach(receiver => WebHelper.PushMessage(new PushData
            {
                Receiver = receiver,
                File = fileId,
                Share = value,
                Sender = new Receiver
                {
                    Name = _context.User.UserName,
                    DisplayName = _context.User.DisplayName ?? _context.User.UserName
                }
            }, PushCmd.Share, reSendOnExists));
            //未发送成功接收者
            var failUsers = (from i in usernames
                             where !names.Contains(i)
                             select i).ToList();
            #endregion

            // The reply pairs "sucess" with the delivered names and "fail" with the rest.
            return new ActionResult(new[] { new KeyValuePair<string, IEnumerable<string>>("sucess", names), new KeyValuePair<string, IEnumerable<string>>("fail", failUsers) });
        }

        /// <summary>
        /// 获取分享的接收者[1000]
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetTargets()
        {
            #region 请求参数

            // Share Id whose recipients are listed.
            var id = _context.Params.GetString("id");

            #endregion

            using (var entities = new BoxDataEntities())
            {
                // Joins Person rows of the share to users and returns at most 1000 user names.
                var users = entities.Person.Where(p => p.ShareId == id)
                    .Join(entities.User, p => p.UserId, u => u.Id, (p, u) => new { u.UserName })
                    .Take(1000);

                return new ActionResult(users);
            }
        }

        /// <summary>
        /// 验证分享条件
        /// </summary>
        /// <returns></returns>
        public static ActionResult ValidatePassword()
        {
            #region 请求参数

            // Password to look for among the current user's own shares.
            var password = _context.Params.GetString("password");

            #endregion

            // An empty or missing password is rejected before any query runs.
            if (string.IsNullOrEmpty(password))
                return new ActionResult(Error.PassWord_IsNullOrDiff);

            using (var entities = new BoxDataEntities())
            {
                // Only shares owned by the current user are searched, and the first one with an
                // equal password is used.
                var shares = entities.Share.Where(s => s.OwnerId == _context.User.Id);

                var share = shares.FirstOrDefault(s => s.Password == password);

                if (share == null)
                    return new ActionResult(Error.PassWord_IsNullOrDiff);

                // Under link authentication, the matched share must also carry the AccessCode held
                // in the ticket.
                if (_context.Ticket.Auth == AuthType.Link)
                {
                    if (share.AccessCode != _context.Ticket.Value)
                        return new ActionResult(Error.PassWord_IsNullOrDiff);
                }

                // On success the password is returned in the "passard" field.
                return new ActionResult(new { success = true, passard = password });
             }
        }

        /// <summary>
        /// 赞
        /// </summary>
        /// <returns></returns>
        [Pass(new[] { "00000000-CB00-0000-1000-000000000060" })]
        public static ActionResult Praise()
        {
            #region 请求参数
            // File being praised by the current user.
            var fileId = _context.Params.GetString("fileid");
            #endregion

            using (var entities = new BoxDataEntities())
            {
                // A second praise of the same file by the same user is refused with success =
                // false, and no row or bonus is added.
                if (entities.Praise.Any(p => p.FileId == fileId && p.UserId == _context.User.Id))
                    return new ActionResult(new { success = false });
                entities.Praise.Add(new Praise
                {
                    FileId = fileId,
                    CreateTime = DateTime.Now,
                    UserId = _context.User.Id
                });
                // If the user holds a Person entry for the file, its Praised flag is set and saved
                // together with the new Praise row.
                var shareau = entities.Person.FirstOrDefault(p => p.FileId == fileId && p.UserId == _context.User.Id);
                if (shareau != null)
                    shareau.Praised = true;
                entities.SaveChanges();


                //配置信息
                int bonusValue = BoxManager.GetUserParam(entities, _context.User.Id, WebHelper.BonusSet, "YouZan", "praise");
	            // The bonus amount comes from the user's "YouZan"/"praise" setting. Link-ticket
	            // users get the anonymous praise action type.
	            BoxManager.PerformSpecialAction(entities, _context.Ticket.Auth==AuthType.Link?BonusActionType.AnonymityPraiseFile:BonusActionType.PraiseFile, _context.User.Id, bonusValue, fileId);
                return new ActionResult(new { success = true });
            }
        }

        /// <summary>
        /// 撤销赞
        /// </summary>
        /// <returns></returns>
        public static ActionResult UnPraise()
        {
            #region 请求参数

            // File whose praise by the current user is removed.
            var fileId = _context.Params.GetString("fileid");

            #endregion

            using (var entities = new BoxDataEntities())
            {
                // Non-API callers may proceed only if they own a real-name share of this file or
                // are signed in with user authentication; otherwise the result is NotVisitLink.
                if (!_context.IsApi)
                {
                    var shares = entities.Share.Where(s => s.OwnerId == _context.User.Id);
                    shares = shares.Where(s => s.FileId == fileId);
                    if (
                        !(

                        shares.Any(ff => ff.Authority == (int)ShareAuthority.RealName) ||
                        _context.Ticket.Auth == AuthType.User
                        ))
                        return new ActionResult(Error.NotVisitLink);
                }
                
                // Removes the user's Praise rows for the file with a batch delete from
                // EntityFramework.Extensions, separate from the SaveChanges below.
                entities.Praise.Where(f => f.FileId==fileId&&f.UserId==_context.User.Id).Delete();
                var share = entities.Person.FirstOrDefault(c => c.FileId == fileId && c.UserId == _context.User.Id);
                // Clears the Praised flag on the user's Person entry, if one exists.
                if (share != null)
                    share.Praised = false;
                entities.SaveChanges();
                // The reply always carries success = false, including after a removal.
                return new ActionResult(new { success = false });
            }

        }

        /// <summary>
        /// 评论
        /// </summary>
        /// <returns></returns>
        [Pass(new[] { "00000000-CB00-0000-1000-000000000020" })]
        public static ActionResult Comment()
        {
            #region 请求参数

            // A comment is added every time; unlike Praise, nothing stops the same user from
            // adding more.
            var fileId = _context.Params.GetString("fileid");
            var content = _context.Params.GetString("content");

            #endregion

            using (var entities = new BoxDataEntities())
            {
                entities.Comment.Add(new Comment
                {
                    FileId = fileId,
                    CreateTime = DateTime.Now,
                    UserId = _context.User.Id,
                    Content = content
                });
                // The comment is saved before the bonus is applied, so a bonus failure cannot undo
                // the comment.
                entities.SaveChanges();
            //配置信息
            int bonusValue = BoxManager.GetUserParam(entities, _context.User.Id, WebHelper.BonusSet, "YouZan", "comment");
	        // Bonus comes from the "YouZan"/"comment" setting, and link-ticket users get the
	        // anonymous comment action type.
	        BoxManager.PerformSpecialAction(entities, _context.Ticket.Auth == AuthType.Link?BonusActionType.AnonymityCommentFile:BonusActionType.CommentFile, _context.User.Id, bonusValue, fileId);
            }

            

            return new ActionResult(new { success = true });
        }

        /// <summary>
        /// 取消用户的分享状态
        /// </summary>
        /// <returns></returns>
        public static ActionResult CancelAll()
        {
            #region 请求参数

            // Share Id to cancel.
            var value = _context.Params.GetString("id");

            #endregion

            using (var entities = new BoxDataEntities())
            {
                var share = entities.Share.FirstOrDefault(s => s.Id == value);
                if (share == null) { return ActionResult.FalseResult(Error.Share_NotFound); }
                // Only an existing, Active, unexpired share can be cancelled.
                if (share.State != (int)ShareState.Active || (share.ExpiresDate != null && share.ExpiresDate < DateTime.Now)) { return ActionResult.FalseResult(Error.Share_NotFound); }

                // When the share's Power includes Manage, the whole share becomes Cancel.
                // Otherwise only the current user's Person rows for the share get their Style set
                // to Cancel through a batch update.
                if (LanrotecUtility.IsPowerState(share.Power, SharePower.Manage))
                    share.State = (short)ShareState.Cancel;
                else
                    entities.Person.Where(s => s.UserId == _context.User.Id && s.ShareId == value).Update(s => new Person
                    {
                        Style = (int)ShareState.Cancel
                    });
                // Saves the share state change; the Person update in the other branch was already
                // run by the batch update.
                entities.SaveChanges();
                return new ActionResult(new { success = true });
            }
        }
    }
}
