using System;
using System.Linq;
using Lanrotec.Box.Data;
using Lanrotec.Core;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 分享的检查，门户的分享页与分享的服务共用：状态、过期、密码、登录、指定的人、权限位
    /// </summary>
    public class ShareServiceBase : FetchCodeServiceBase
    {
        /// <summary>
        /// 按访问者给出的码取分享：完整的提取码，或私有分享的公开码（前 8 位，须再给密码）
        /// </summary>
        public static Share GetShare(BoxDataEntities db, string code)
        {
            if (string.IsNullOrEmpty(code))
                return null;
            // An exact match comes first. Only an 8-character code is then tried as a prefix, and
            // only among non-public shares.
            return db.Share.FirstOrDefault(m => m.FetchCode == code)
                ?? (code.Length == 8 ? db.Share.FirstOrDefault(m => !m.IsPublic && m.FetchCode.StartsWith(code)) : null);
        }

        /// <summary>
        /// 访问者能否打开分享，不能时 message 为拒绝的消息
        /// </summary>
        public static ShareCheckResult Check(BoxDataEntities db, Share share, string code, string password, out string message)
        {
            message = null;
            if (share == null)
                message = "cpc.server.share.service.validatePassword.shareError";
            else if (share.Status != ExObject.ToInt(InfoStatus.Normal))
                message = "cpc.server.share.service.validatePassword.shareError.2";//分享已失效
            else if (share.EndTime != null && share.EndTime < DateTime.Now)
                message = "cpc.server.share.service.validatePassword.shareError.3";//分享已过期
            // Status and expiry are checked before the password, so a wrong password on an expired
            // share reports the expiry.
            if (message != null)
                return ShareCheckResult.NoPower;
            //只给出公开码时须验证提取密码
            if (code != share.FetchCode && share.FetchPassword != (password ?? "").Trim().ToLower())
            {
                message = "cpc.server.share.service.validatePassword.shareError.4";//密码错误
                return ShareCheckResult.NeedPassword;
            }
            // IsChecked uses its own context. db here is used only to look up the sharer's
            // nickname.
            var result = IsChecked(share.FetchCode, share.Power);
            if (result == ShareCheckResult.NoLogin)
                message = MessageCenter.GetMessage("#UserNotLogin");
            else if (result == ShareCheckResult.NoAllow)
                message = ExString.format("{0}未将该资源分享给你，你可以和他联系。", db.User.Where(u => u.Id == share.ShareUserId).Select(u => u.NickName).FirstOrDefault());
            return result;
        }

        /// <summary>
        /// 按码取分享并检查，不能打开时抛出检查的消息
        /// </summary>
        public static Share CheckShare(BoxDataEntities db, string code, string password = null)
        {
            var share = GetShare(db, code);
            string message;
            // Every non-Success result throws, including NeedPassword and NoLogin.
            if (Check(db, share, code, password, out message) != ShareCheckResult.Success)
                throw new MessageException(message);
            return share;
        }

        /// <summary>
        /// 正常且未过期的分享：需要登录（NeedLogin 或 ByLogin）时须已登录，只给指定的人（ToPerson）时须是分享人或分享目标
        /// </summary>
        public static ShareCheckResult IsChecked(string fetchCode, int power)
        {
            var userId = AccountState.CurrentUserId;
            var toPerson = ShareEx.HasPower(power, SharePower.ToPerson);
            // Login is demanded before the targets are checked, so an anonymous user gets NoLogin
            // rather than NoAllow. NeedLogin queries the database only when the power bits do not
            // already require login.
            if (userId == null && (toPerson || ShareEx.HasPower(power, SharePower.ByLogin) || NeedLogin(fetchCode)))
                return ShareCheckResult.NoLogin;
            using (var db = NewDB)
            {
                // The sharer is allowed even without a ShareTarget row.
                if (toPerson && !db.Share.Any(m => m.FetchCode == fetchCode && m.ShareUserId == userId)
                    && !db.ShareTarget.Any(m => m.FetchCode == fetchCode && m.ToId == userId))
                    return ShareCheckResult.NoAllow;
            }
            return ShareCheckResult.Success;
        }
    }
}
