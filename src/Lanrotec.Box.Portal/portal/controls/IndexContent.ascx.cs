namespace Lanrotec.Box.Portal.portal.controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lanrotec.Box.Core;
    using Lanrotec.Box.Data;
    using Lanrotec.Box.Portal.Services;

    /// <summary>
    /// 首页内容：幻灯片（最热的几个分享）、最新分享、最热分享（赞、评论、转存等记录最多）、分享达人
    /// </summary>
    public class IndexContent : ControlBase
    {
        public IndexSlide[] Slides;

        public ShareEx[] NewShares;

        public ShareEx[] HotShares;

        public KeyValuePair<User, int>[] TopUsers;

        protected void Page_Load(object sender, EventArgs e)
        {
            using (BoxDataEntities db = NewDB)
            {
                var shares = PublicShares(db);
                NewShares = ToShareEx(db, shares.OrderByDescending(s => s.Time).Take(10));
                // Hotness is the number of Log rows about the share; ties go to the newer share.
                HotShares = ToShareEx(db, shares.OrderByDescending(s => db.Log.Count(l => l.InfoType == "Share" && l.InfoId == s.FetchCode)).ThenByDescending(s => s.Time).Take(10));
                // Counts only public, current shares; user is null if the sharer no longer exists.
                TopUsers = shares.GroupBy(s => s.ShareUserId).Select(g => new { user = db.User.FirstOrDefault(u => u.Id == g.Key), count = g.Count() })
                    .OrderByDescending(g => g.count).Take(10).AsEnumerable().Select(g => new KeyValuePair<User, int>(g.user, g.count)).ToArray();
            }
            // Runs after the context is disposed and uses only the loaded HotShares: its first
            // three entries, or fewer.
            Slides = HotShares.Take(3).Select(s => new IndexSlide { Title = s.Title, Summary = s.Summary, Url = FetchCodeServiceBase.GetShareUrl(s.FetchCode) }).ToArray();
        }
    }
}
