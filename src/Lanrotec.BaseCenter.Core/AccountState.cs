/*
 * Keeps the logged-in account as an AccountInfo in the ASP.NET session and exposes it through
 * static members. Login finds a user by login name, email or mobile phone, maps its Status to a
 * LoginResultFlag, then checks the password, and only on success calls LoginBy to store a new
 * AccountInfo. LoginBy stores an account with no checks at all. Logined, CurrentUserId and
 * ErrorIfNotLogin read the session, and GetLoginPage builds the login URL carrying a return
 * address.
 */
using System.Linq;
using System.Web;
using System.Web.Security;
using Lanrotec.Core;
using System.Web.UI;

using Lanrotec.BaseCenter.Data;
using Lanrotec.BaseCenter.Core.Security;

namespace Lanrotec.BaseCenter.Core
{
    public class AccountState
    {
        public static bool NeedLogin { get {
            return true;
        } }

        /// <summary>
        /// 登录信息存放在访问者的 Session 中
        /// </summary>
        private const string SessionKey = "Lanrotec.BaseCenter.Core.AccountInfo";

        /// <summary>
        /// Null whenever no account is stored in the session.
        /// </summary>
        public static string CurrentUserId { get { return CurrentUserInfo == null ? null : CurrentUserInfo.UserId; } }

        public static AccountInfo CurrentUserInfo
        {
            get
            {
                var context = HttpContext.Current;
                // Gives null outside a request or when session state is off, instead of throwing.
                return context == null || context.Session == null ? null : context.Session[SessionKey] as AccountInfo;
            }
            // Needs a current request with session state, or a NullReferenceException is thrown.
            private set { HttpContext.Current.Session[SessionKey] = value; }
        }

        /// <summary>
        /// 无条件登录某个账户 不附加单点登录处理
        /// </summary>
        /// <param name="userId"></param>
        public static void LoginBy(string userId)
        {
            CurrentUserInfo = new AccountInfo(userId);
        }

        /// <summary>
        /// 无条件登录某个账户 不附加单点登录处理
        /// </summary>
        /// <param name="user"></param>
        public static void LoginBy(User user)
        {
            CurrentUserInfo = new AccountInfo(user);
        }

        /// <summary>
        /// 带有检查权限的
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public static LoginResult Login(string userKey, string pwd)
        {
            // Faild is only a default; every branch below overwrites it.
            var result = new LoginResult { Flag = LoginResultFlag.Faild };
            using (var db = MyContext.NewDB)
            {
                // When the key matches several users, only the first one returned is considered.
                result.User = db.User.FirstOrDefault(u => u.LoginName == userKey || u.Email == userKey || u.MobilePhone == userKey);
            }
            // 状态值同 Box 的 AccountStatus：1 正常，4 删除，8 封停，16 待审核，32 审核未通过
            var status = result.User == null ? 0 : result.User.Status;
            // Status checks come before the password, so a user with status 16 gets
            // AccountWaitAudit even with a wrong password; status 1 or any unlisted value falls
            // through to PasswordIs.
            if (result.User == null)
                result.Flag = LoginResultFlag.AccountNotHave;
            else if (status == 4)
                result.Flag = LoginResultFlag.AccountDelete;
            else if (status == 8)
                result.Flag = LoginResultFlag.AccountSealUp;
            else if (status == (int)AuditState.Wait)
                result.Flag = LoginResultFlag.AccountWaitAudit;
            else if (status == (int)AuditState.NotPass)
                result.Flag = LoginResultFlag.AccountNotAuditPass;
            else if (!new AccountInfo(result.User).PasswordIs(pwd))
                result.Flag = LoginResultFlag.PasswordError;
            else
            {
                // Only this branch writes the session; a new AccountInfo reloads org and
                // authority.
                LoginBy(result.User);
                result.Flag = LoginResultFlag.Success;
            }
            return result;
        }

        /// <summary>
        /// 用户是否已经登录
        /// </summary>
        public static bool Logined { get {
            return CurrentUserInfo != null;
        }}

        public static string LoginPage{ get {
            return FormsAuthentication.LoginUrl;
        } }
        public static string GetLoginPage(string to, bool showNoLoginMsg)
        {
            // "CURRENT" 表示登录后回到当前页
            if (to == "CURRENT") to = HttpContext.Current.Request.RawUrl;
            // For to "/a?b=1" and showNoLoginMsg true, this appends
            // "?ReturnUrl=%2fa%3fb%3d1&nologin=1" to the resolved login URL.
            return WebUtils.ResolveUrl(LoginPage) + "?ReturnUrl=" + HttpUtility.UrlEncode(to) + (showNoLoginMsg ? "&nologin=1" : "");
        }
        public static void ErrorIfNotLogin()
        {
            // The message text comes from RealAjaxService.GetNoLoginMessage.
            if (!Logined) throw new MessageException(RealAjaxService.GetNoLoginMessage());
        }
    }
}
