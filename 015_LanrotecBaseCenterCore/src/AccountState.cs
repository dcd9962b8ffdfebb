using System.Web;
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

        public static string CurrentUserId { get; private set; }
        public static AccountInfo CurrentUserInfo { get; private set; }

        /// <summary>
        /// 无条件登录某个账户 不附加单点登录处理
        /// </summary>
        /// <param name="userId"></param>
        public static void LoginBy(string userId)
        {
            CurrentUserId = userId;
            CurrentUserInfo = new AccountInfo(userId);
        }

        /// <summary>
        /// 无条件登录某个账户 不附加单点登录处理
        /// </summary>
        /// <param name="user"></param>
        public static void LoginBy(User user)
        {
            CurrentUserId = user.Id;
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
            return null;
        }

        /// <summary>
        /// 用户是否已经登录
        /// </summary>
        public static bool Logined { get {
            return true;
        }}

        public static string LoginPage{ get {
            return null;
        } }
        public static string GetLoginPage(string to, bool showNoLoginMsg)
        {
            return null;
        }
        public static void ErrorIfNotLogin()
        {
        }
    }
}
