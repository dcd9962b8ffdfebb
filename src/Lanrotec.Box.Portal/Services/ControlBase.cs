/*
 * Base for portal user controls. It gives each control a data context, the host page's settings
 * link and two query helpers: one filters the shares the portal may list, the other projects them
 * with the sharer's nickname.
 */
namespace Lanrotec.Box.Portal.Services
{
    using System;
    using System.Linq;
    using System.Web.UI;
    using Lanrotec.Box.Data;
    using Lanrotec.Box.Core;

    public class ControlBase : System.Web.UI.UserControl
    {
        public virtual BoxDataEntities NewDB
        {
            get
            {
                return MyContext.NewDB;
            }
        }

        public virtual string UserSettingUrl
        {
            get
            {
                // Requires the host page to derive from PageBase; otherwise the cast throws.
                return ((PageBase)Page).UserSettingUrl;
            }
        }

        /// <summary>
        /// 门户列出的分享：公开、正常、未过期
        /// </summary>
        public static IQueryable<Share> PublicShares(BoxDataEntities db)
        {
            // Computed outside the lambda so the query only holds an int.
            int normalStatus = InfoStatus.Normal.ToInt();
            return db.Share.Where(s => s.IsPublic && s.Status == normalStatus && (s.EndTime == null || s.EndTime >= DateTime.Now));
        }

        /// <summary>
        /// 分享及分享人的昵称
        /// </summary>
        public static ShareEx[] ToShareEx(BoxDataEntities db, IQueryable<Share> shares)
        {
            // ToArray runs the query here, so the context passed in must stay open until this
            // returns. A sharer with no user row gets a null nickname.
            return shares.Select(s => new ShareEx { FetchCode = s.FetchCode, ShareUserId = s.ShareUserId, Title = s.Title, Summary = s.Summary, Time = s.Time, Size = s.Size,
                ShareUser = db.User.Where(u => u.Id == s.ShareUserId).Select(u => u.NickName).FirstOrDefault() }).ToArray();
        }
    }
}
