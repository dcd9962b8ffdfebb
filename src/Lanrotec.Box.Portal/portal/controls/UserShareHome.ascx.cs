/*
 * Lists one user's public shares page by page. The user is named by the first path segment after
 * /u-share.aspx/ and the page by the second. OnInit runs CheckUser, which either redirects or
 * loads User, so every later member reading User.Id depends on that step. Query stores the match
 * count in ShareCount, which the paging links read.
 */
using System;
using System.Linq;

namespace Lanrotec.Box.Portal.portal.controls
{
    using Lanrotec.Core;
    using Lanrotec.Box.Data;
    using Lanrotec.Box.Core;
    using Lanrotec.Box.Core.Configuration;
    using Lanrotec.Box.Portal.Services;

    public partial class UserShareHome : ControlBase
    {
        public virtual int ShareCount { get; set; }
        public virtual int UserAllShareCount
        {
            get
            {
                using (BoxDataEntities db = NewDB)
                {
                    int normalStatus = InfoStatus.Normal.ToInt();
                    // Unlike Query, this counts the user's normal, unexpired shares whether public
                    // or not.
                    return db.Share.Count(s => s.Status == normalStatus && (s.EndTime == null || s.EndTime >= DateTime.Now)
                        && s.ShareUserId == User.Id);
                }
            }
        }

        protected virtual string PageFlag
        {
            get
            {
                // The hyphen is escaped here; GetFirstArg and GetArg escape only the dots.
                return "/u\\-share.aspx/";
            }
        }

        public virtual string UserName
        {
            get
            {
                return PageBase.GetFirstArg(PageFlag);
            }
        }

        public virtual string SearchKey
        {
            get
            {
                return (Request["key"] ?? string.Empty).Trim();
            }
        }

        public virtual User User { get; set; }
        public virtual bool IsSelf
        {
            get
            {
                return User != null && User.Id == AccountState.CurrentUserIdOrEmpty;
            }
        }

        public virtual string UserSignature
        {
            get
            {
                return ConfigHelper.GetUserSign(User.Id);
            }
        }

        public virtual int PageIndex
        {
            get
            {
                // Index 1 skips the user name: "/u-share.aspx/alice/3" gives page 3, and
                // "/u-share.aspx/alice" gives 1.
                string arg = PageBase.GetArg(PageFlag, 1);
                if (string.IsNullOrEmpty(arg))
                    return 1;

                int index = 1;
                int.TryParse(arg, out index);
                return Math.Max(index, 1);
            }
        }

        private int _pageSize = 40;

        public virtual int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
            }
        }

        public virtual int PageCount
        {
            get
            {
                // Zero until Query sets ShareCount; 41 shares at 40 per page give 2 pages.
                return (int)Math.Ceiling(ShareCount / (decimal)PageSize);
            }
        }

        public virtual string PreviousPageUrl
        {
            get
            {
                int index = PageIndex;
                if (index == 1)
                {
                    return null;
                }

                string key = SearchKey;
                // Keeps the user name segment: from page 2 of alice this resolves
                // "~/u-share.aspx/alice/1" plus any encoded key.
                return ResolveClientUrl(ExString.format("~/u-share.aspx/{0}/{1}{2}", UserName, index - 1, string.IsNullOrEmpty(key) ? "" : "?key=" + Server.UrlEncode(key)));
            }
        }

        public virtual string NextPageUrl
        {
            get
            {
                int index = PageIndex;
                if (index >= PageCount)
                {
                    return null;
                }

                string key = SearchKey;
                return ResolveClientUrl(ExString.format("~/u-share.aspx/{0}/{1}{2}", UserName, index + 1, string.IsNullOrEmpty(key) ? "" : "?key=" + Server.UrlEncode(key)));
            }
        }

        protected void CheckUser()
        {
            string userName = UserName;
            // With no name in the path, a logged-in visitor is sent to their own page by login
            // name and anyone else to the index.
            if (string.IsNullOrEmpty(userName))
            {
                if (AccountState.Logined)
                {
                    Response.Redirect("~/u-share.aspx/" + MyContext.CurrentUser.LoginName);
                    return;
                }

                Response.Redirect("~/index.aspx");
                return;
            }

            // An "id-" prefix in any letter case marks a user id: "ID-42" looks up the user with
            // id "42" and redirects to the login-name URL.
            if (userName.ToLower().StartsWith("id-"))
            {
                userName = userName.Substring(3);
                using (BoxDataEntities db = NewDB)
                {
                    userName = db.User.Where(u => u.Id == userName).Select(u => u.LoginName).FirstOrDefault();
                    // Response.Redirect with a single argument ends the request, so an unknown id
                    // never reaches the redirect below.
                    if (string.IsNullOrEmpty(userName))
                        Response.Redirect("~/index.aspx");
                }
                Response.Redirect("~/u-share.aspx/" + userName);
                return;
            }

            using (BoxDataEntities db = NewDB)
            {
                // Either the id or the login name may appear in the path; no match sends the
                // visitor to the index.
                User = db.User.Where(u => u.Id == userName || u.LoginName == userName).FirstOrDefault();
                if (User == null)
                    Response.Redirect("~/index.aspx");
            }
        }

        /// <summary>
        /// 用户公开的分享（标题、摘要含关键字），当前页
        /// </summary>
        public virtual ShareEx[] Query()
        {
            using (BoxDataEntities db = NewDB)
            {
                string key = SearchKey;
                // Only public shares appear here, filtered to the loaded user; the key matches
                // title or summary by substring only.
                var shares = PublicShares(db).Where(s => s.ShareUserId == User.Id);
                if (!string.IsNullOrEmpty(key))
                    shares = shares.Where(s => s.Title.Contains(key) || s.Summary.Contains(key));
                ShareCount = shares.Count();
                return ToShareEx(db, shares.OrderByDescending(s => s.Time).Skip((PageIndex - 1) * PageSize).Take(PageSize));
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Runs before Page_Load so User is set, or the request redirected, before later
            // members read it.
            CheckUser();
        }
    }
}
