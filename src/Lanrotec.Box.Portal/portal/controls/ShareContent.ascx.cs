/*
 * Shows one share, found by the fetch code in the request path, to its visitor. During OnInit the
 * control opens a database context, loads the share and checks it against the current user and any
 * posted password. Only on success does it log the browse, gather visit counts and load comments.
 * BeforeRender then fills the summary whatever the result, and Render disposes the context, so
 * anything the markup reads from db must be read during base rendering.
 */
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Box.Portal.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Lanrotec.Box.Portal.portal.controls
{
    public class ShareContent : ControlBase
    {
        /// <summary>
        /// Created in InitModel and set to null in Render, so it lives for one request only.
        /// </summary>
        private BoxDataEntities _db;
        public BoxDataEntities db
        {
            get
            {
                return _db;
            }
        }

        /// <summary>
        /// Receives the HTML-encoded share summary in BeforeRender.
        /// </summary>
        protected Literal shareSummary;

        public String FetchCode { get; set; }

        public ShareCheckResult ShareCheckResult { get; set; }

        public String CheckMessage { get; set; }

        public Boolean IsSelf { get; set; }

        public Boolean CanDownload { get; set; }

        public Boolean CanUpload { get; set; }

        public Share Share { get; set; }

        /// <summary>
        /// Stays null unless the check succeeds, since only then does GetComment run.
        /// </summary>
        public CommentEx[] Comments;

        /// <summary>
        /// GetVisitInfo sets the counters and the Praised flag on this object, so they exist only
        /// after a successful check.
        /// </summary>
        public dynamic Model = new System.Dynamic.ExpandoObject();

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            InitModel();
            Check();
            if (ShareCheckResult == Core.ShareCheckResult.Success)
            {
                // 浏览记录（未登录的访问不记）
                LogServiceBase.AddLog(DataTypes.Share, Share.FetchCode, ActionTypes.ShareBrowse, AccountState.CurrentUserIdOrEmpty, null);
                GetVisitInfo();
                GetComment();
            }
            BeforeRender();
        }

        protected virtual void InitModel()
        {
            this._db = MyContext.NewDB;
            this.FetchCode = PageBase.GetFirstArg("/s.aspx/");

            if (string.IsNullOrEmpty(this.FetchCode))
            {
                // Response.Redirect with one argument ends the response, so Check and the later
                // steps do not run for an empty code.
                this.Response.Redirect("~/index.aspx");
                return;
            }

            // The full code, or a private share's public code (its password is asked by Check); an
            // unknown code leaves Share null, which Check turns into NoPower.
            Share = ShareServiceBase.GetShare(db, this.FetchCode);
        }

        protected virtual void Check()
        {
            string message;
            // A missing or non-normal share becomes NoPower without asking the share service.
            if (Share == null || Share.Status != InfoStatus.Normal.ToInt())
            {
                ShareCheckResult = ShareCheckResult.NoPower;
            }
            else
            {
                // 过期为 NoPower；只给出公开码而密码（表单 password）不对为 NeedPassword
                ShareCheckResult = ShareServiceBase.Check(db, this.Share, this.FetchCode, Request.Form["password"], out message);
            }

            // 根据不同类型执行不同操作
            // 当页面不正常时，执行默认操作
            if (ShareCheckResult != Core.ShareCheckResult.Success)
            {
                // Only NoLogin and NoAllow get extra handling here; NeedPassword and NoPower leave
                // CheckMessage null.
                if (ShareCheckResult == Core.ShareCheckResult.NoLogin)
                {
                    Response.Redirect(AccountState.GetLoginPage("CURRENT", true));
                    return;
                }
                else if (ShareCheckResult == Core.ShareCheckResult.NoAllow)
                {
                    var shareUserName = db.User.Where(u => u.Id == this.Share.ShareUserId).Select(u => u.NickName).FirstOrDefault();
                    CheckMessage = ExString.format("{0}未将该资源分享给你，你可以和他联系。", shareUserName);
                }
            }

            // Set even when the check fails; the null test covers an unknown fetch code.
            IsSelf = this.Share != null && AccountState.CurrentUserIdOrEmpty == this.Share.ShareUserId;
        }

        protected virtual void GetVisitInfo()
        {
            // One variable feeds both the praise count and the Praised test, so the two always
            // read the same action name.
            var praiseAction = "Praise";
            // A single grouped query turns this share's log rows into a map from action name to
            // row count.
            Dictionary<string, int> visitInfo = db.Log.Where(v => v.InfoType == "Share" && v.InfoId == this.Share.FetchCode)
                .GroupBy(v => v.Action).Select(gs => new { type = gs.Key, count = gs.Count() }).ToDictionary(g => g.type, g => g.count);

            Model.BrowseCount = visitInfo.GetIf("ShareBrowse");
            Model.DownloadCount = visitInfo.GetIf("FileDownload");
            Model.CommentCount = visitInfo.GetIf("Comment");
            Model.PraiseCount = visitInfo.GetIf(praiseAction);
            Model.SaveToCount = visitInfo.GetIf("SaveTo");

            var dirType = FileTypes.Folder.ToInt();

            // fileCount counts every shared row, folders included, and dirCount counts only rows
            // whose space file is a folder. For example, 3 rows with 1 folder give FileCount 3 and
            // FolderCount 1.
            var counts = db.Share.Where(s => s.FetchCode == this.Share.FetchCode).Select(s => new
            {
                fileCount = db.ShareFile.Count(sf => sf.FetchCode == s.FetchCode),
                dirCount = db.ShareFile.Where(sf => sf.FetchCode == s.FetchCode && db.SpaceFile.Any(f => f.Id == sf.SpaceFileId && f.Type == dirType)).Count()
            })
            .FirstOrDefault();

            this.Model.FolderCount = counts.dirCount;
            this.Model.FileCount = counts.fileCount;

            string userId = AccountState.CurrentUserIdOrEmpty;
            // An anonymous visitor is never marked as having praised, and no query is run for
            // them.
            this.Model.Praised = string.IsNullOrEmpty(userId) ? false : db.Log.Any(sv => sv.UserId == userId && sv.InfoType == "Share" && sv.InfoId == Share.FetchCode && sv.Action == praiseAction);
        }

        protected virtual void GetComment()
        {
            var normalState = InfoStatus.Normal.ToInt();
            // Loads only top-level comments (FollowId null) in normal state, oldest first, and
            // looks up each author's nickname inside the same query.
            this.Comments = db.Comment.Where(c => c.InfoType == "Share" && c.InfoId == this.Share.FetchCode && c.State == normalState && c.FollowId == null).OrderBy(c => c.Time)
                .Select(c => new CommentEx()
                {
                    Id = c.Id,
                    InfoType = c.InfoType,
                    InfoId = c.InfoId,
                    Time = c.Time,
                    UserId = c.UserId,
                    UserName = db.User.Where(u => u.Id == c.UserId).Select(u => u.NickName).FirstOrDefault(),

                    FollowId = c.FollowId,
                    Content = c.Content,
                }).ToArray();
        }

        protected virtual void BeforeRender()
        {
            // Runs even when the check failed, so a visitor asked for a password still sees the
            // summary.
            if (Share != null)
            {
                // Notices are marked read only when the share allows comments, for a logged-in visitor.
                if (ShareEx.HasPower(Share.Power, SharePower.Comment) && AccountState.Logined)
                {
                    // The notices are keyed by a follow id built from the fetch code and the
                    // "Share" type.
                    var sharefollowId = ServiceBase.GetFollowId(Share.FetchCode, "Share");
                    WorkServiceBase.SetWorkReceiveReaded(db, sharefollowId, MyContext.CurrentUserId, true);
                }

                // The summary is encoded because it is text entered by a user.
                shareSummary.Text = HttpUtility.HtmlEncode(Share.Summary);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // Disposed only after base.Render, so data binding in the markup can still use db.
            this.db.Dispose();
            this._db = null;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
