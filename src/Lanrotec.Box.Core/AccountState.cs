/*
 * Keeps the signed-in user's account in the ASP.NET session and builds the login flow around that
 * one session entry. Login finds a user by login name, email or mobile phone, checks account
 * status and then the password, and on success LoginBy stores a new AccountInfo and raises
 * OnLogined. Logined, CurrentUserId and the permission checks all read the same entry, so they
 * report no user once Logout removes it or when there is no request. AccountInfo loads the user's
 * organization, department and granted function ids from a fresh database context when it is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Lanrotec.Box.Data;
using System.Web;
using System.Linq;
using System.Web.Security;
using Lanrotec.Core;
using Lanrotec.Box.Core.Security;

namespace Lanrotec.Box.Core
{
    public class AccountState
    {
        /// <summary>
        /// Raised with the user id after the session entry is written, so handlers can already read
        /// CurrentUserInfo; being static, subscriptions last for the whole application.
        /// </summary>
        public static event Action<string> OnLogined;
        public static void Logout()
        {
            var context = HttpContext.Current;
            // The null checks mean calling this outside a request or without session state does
            // nothing.
            if (context != null && context.Session != null) context.Session.Remove(SessionKey);
        }

        /// <summary>
        /// 登录信息存放在访问者的 Session 中
        /// </summary>
        private const string SessionKey = "Lanrotec.Box.Core.AccountInfo";

        public static string LoginPage
        {
            get
            {

                return FormsAuthentication.LoginUrl;

            }
        }

        public static string GetLoginPage(string to, bool showNoLoginMsg)
        {
            // "CURRENT" 表示登录后回到当前页
            if (to == "CURRENT") to = HttpContext.Current.Request.RawUrl;
            // Example: to "/a b" with showNoLoginMsg true gives the resolved login URL plus
            // "?ReturnUrl=%2fa+b&nologin=1".
            return WebUtils.ResolveUrl(LoginPage) + "?ReturnUrl=" + HttpUtility.UrlEncode(to) + (showNoLoginMsg ? "&nologin=1" : "");

        }

        public static bool NeedLogin
        {
            get
            { return true; }
        }

        public static void ErrorIfNotLogin()
        {
            // Members that dereference CurrentUserInfo, such as CheckManage, call this first so
            // they never see null.
            if (!Logined) throw new MessageException("#UserNotLogin");
        }

        /// <summary>
        /// 当前用户
        /// </summary>
        public static string CurrentUserIdOrEmpty { get { return CurrentUserId ?? ""; } }

        /// <summary>
        /// Null when no account is in the session; CurrentUserIdOrEmpty turns that into "".
        /// </summary>
        public static string CurrentUserId { get { return CurrentUserInfo == null ? null : CurrentUserInfo.UserId; } }

        public static AccountInfo CurrentUserInfo
        {
            get
            {
                var context = HttpContext.Current;
                // Yields null outside a request, without session state, or when the stored object
                // is not an AccountInfo.
                return context == null || context.Session == null ? null : context.Session[SessionKey] as AccountInfo;
            }
            // Unlike the getter, this needs a current request with session state.
            private set { HttpContext.Current.Session[SessionKey] = value; }
        }


        /// <summary>
        /// 设置当前用户
        /// </summary>
        public static void LoginBy(string userId)
        {
            // The AccountInfo constructor uses Single, so an unknown id throws and nothing is
            // stored.
            CurrentUserInfo = new AccountInfo(userId);
            if (OnLogined != null) OnLogined(userId);
        }

        public static void LoginBy(User user)
        {
            CurrentUserInfo = new AccountInfo(user);
            if (OnLogined != null) OnLogined(user.Id);
        }

        public static User FindUser(string userKey)
        {
            using (var db = MyContext.NewDB)
            {
                // Returns the first user matching any of the three fields, or null when none does.
                return db.User.FirstOrDefault(u => u.LoginName == userKey || u.Email == userKey || u.MobilePhone == userKey);
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userKey">
        /// 用户名或者邮件地址或者手机地址
        /// </param>
        public static LoginResult Login(string userKey, string pwd)
        {
            // Flag starts as Faild and every branch below replaces it.
            var result = new LoginResult { User = FindUser(userKey), Flag = LoginResultFlag.Faild };
            // A missing user gets status 0, but the null test comes first, so 0 is never compared.
            var status = result.User == null ? 0 : (AccountStatus)result.User.Status;
            // Status checks come before the password check, so a deleted, sealed or unaudited
            // account gets its own flag whatever password is given.
            if (result.User == null)
                result.Flag = LoginResultFlag.AccountNotHave;
            else if (status == AccountStatus.Delete)
                result.Flag = LoginResultFlag.AccountDelete;
            else if (status == AccountStatus.SealUp)
                result.Flag = LoginResultFlag.AccountSealUp;
            else if (status == AccountStatus.WaitAudit)
                result.Flag = LoginResultFlag.AccountWaitAudit;
            else if (status == AccountStatus.AuditNotPass)
                result.Flag = LoginResultFlag.AccountNotAuditPass;
            else if (!new AccountInfo(result.User).PasswordIs(pwd))
                result.Flag = LoginResultFlag.PasswordError;
            else
            {
                // The session is written only on this branch.
                LoginBy(result.User);
                result.Flag = LoginResultFlag.Success;
            }
            return result;
        }

        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool Logined
        { get { return CurrentUserInfo != null; } }

        /// <summary>
        /// 检查当前用户权限
        /// </summary>
        public static void CheckManage()
        {
            ErrorIfNotLogin();
            // IsManager comes from the User object loaded at login and is not reread from the
            // database.
            if (!CurrentUserInfo.User.IsManager) throw new MessageException("#NoPass");
        }
    }

    public class AccountInfo
    {
        /// <summary>
        /// Holds per-account values through the indexer; a missing key reads as null.
        /// </summary>
        Hashtable attrs = new Hashtable();

        Org _org;
        Department _dept;
        public String UserId;
        User _user;
        SortedSet<String> _authority;


        public AccountInfo(String userId)
        {
            using (var db = MyContext.NewDB)
            {
                // Single throws when no user, or more than one, has this id.
                Load(db, db.User.Single(u => u.Id == userId));
            }
        }

        void Load(BoxDataEntities db, User user)
        {
            _user = user;
            UserId = user.Id;
            // FirstOrDefault leaves Org or Department null when no matching row exists.
            _org = db.Org.FirstOrDefault(o => o.Id == user.OrgId);
            _dept = db.Department.FirstOrDefault(d => d.Id == user.DepartmentId);
            _authority = new SortedSet<String>();
            LoadAuthoritys(db, user.Id);
        }

        public AccountInfo(User user)
        {
            using (var db = MyContext.NewDB)
            {
                Load(db, user);
            }
        }

        /// <summary>
        /// 验证密码
        /// </summary>
        public virtual bool PasswordIs(string pwd)
        {
            // 密码以 MD5_Box.UserPassword 加密保存
            return _user != null && MD5_Box.UserPassword.Encrypt(pwd ?? "") == _user.Password;
        }

        public Object this[Object key]
        {
            get
            {

                return attrs[key];
            }
            set
            {
                attrs[key] = value;
            }
        }

        /// <summary>
        /// 所在的组织
        /// </summary>
        public Org Org
        {
            get
            {

                return _org;
            }
        }

        /// <summary>
        /// 所在的部门
        /// </summary>
        public Department Department
        {
            get
            {

                return _dept;
            }
        }



        /// <summary>
        /// Replacing the user does not reload UserId, Org, Department or Authority.
        /// </summary>
        public User User { get { return _user;} set { _user = value; } }


        /// <summary>
        /// 权限集合
        /// </summary>
        public SortedSet<String> Authority
        {
            get
            {

                return _authority;
            }
        }

        /// <summary>
        /// 重新读取权限
        /// </summary>
        public void RefreshAuthority()
        {
            using (var db = MyContext.NewDB)
            {
                // A new set replaces the old one, so code still holding the previous set keeps the
                // old permissions.
                _authority = new SortedSet<String>();
                LoadAuthoritys(db, UserId);
            }
        }


        void LoadAuthoritys(BoxDataEntities db, string userId)
        {
            // Authority is the union over all roles: roles granting {f1,f2} and {f2,f3} give
            // {f1,f2,f3}; ToList reads the role ids before the per-role queries run.
            foreach (var roleId in db.UserRole.Where(r => r.UserId == userId).Select(r => r.RoleId).ToList())
            {
                LoadRoleAuthoritys(db, roleId);
            }
        }

        void LoadRoleAuthoritys(BoxDataEntities db, string roleId)
        {
            foreach (var functionId in db.RoleFunction.Where(r => r.RoleId == roleId).Select(r => r.FunctionId).ToList())
            {
                // SortedSet.Add ignores a function id already granted by another role.
                _authority.Add(functionId);
            }
        }
    }

}
