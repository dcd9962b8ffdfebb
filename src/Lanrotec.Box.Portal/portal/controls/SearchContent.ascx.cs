/*
 * Paged search over listable shares, keyed by the request's key value and paged by the path
 * segment after /search.aspx/. Query stores the match count in ShareCount, which PageCount and
 * NextPageUrl read, so those values are only right after Query has run.
 */
namespace Lanrotec.Box.Portal.portal.controls
{
    using System;
    using System.Linq;
    using Lanrotec.Box.Core;
    using Lanrotec.Box.Portal.Services;
    using Lanrotec.Box.Data;

    public partial class SearchContent : ControlBase
    {
        protected virtual string PageFlag
        {
            get
            {
                return "/search.aspx/";
            }
        }

        public virtual string SearchKey
        {
            get
            {
                return (Request["key"] ?? string.Empty).Trim();
            }
        }

        public virtual int ShareCount {get;set;}

        public virtual int PageIndex
        {
            get
            {
                string arg = PageBase.GetArg(PageFlag, 0);
                if (string.IsNullOrEmpty(arg))
                    return 1;

                // A failed or overflowing parse leaves 0, and a captured "-2" parses to -2;
                // Math.Max turns both into 1.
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
                // 81 shares at 40 per page: 81/40 = 2.025, rounded up to 3 pages; no shares gives
                // 0.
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
                // From page 3 with key "a b" this resolves "~/search.aspx/2?key=a+b"; an empty key
                // adds no query.
                return ResolveClientUrl(ExString.format("~/search.aspx/{0}{1}", index - 1, string.IsNullOrEmpty(key) ? "" : "?key=" + Server.UrlEncode(key)));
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
                return ResolveClientUrl(ExString.format("~/search.aspx/{0}{1}", index + 1, string.IsNullOrEmpty(key) ? "" : "?key=" + Server.UrlEncode(key)));
            }
        }

        /// <summary>
        /// 当前页的分享：标题、摘要含关键字，或分享人的用户名、昵称、手机号是关键字
        /// </summary>
        public virtual ShareEx[] Query()
        {
            using (BoxDataEntities db = NewDB)
            {
                string key = SearchKey;
                var shares = PublicShares(db);
                if (!string.IsNullOrEmpty(key))
                    shares = shares.Where(s => s.Title.Contains(key) || s.Summary.Contains(key)
                        || db.User.Any(u => u.Id == s.ShareUserId && (u.LoginName == key || u.NickName == key || u.MobilePhone == key)));
                ShareCount = shares.Count();
                // Page 3 with size 40 skips 80 rows and takes 40; the array is built inside the
                // using block before the context is disposed.
                return ToShareEx(db, shares.OrderByDescending(s => s.Time).Skip((PageIndex - 1) * PageSize).Take(PageSize));
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
