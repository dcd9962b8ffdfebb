using System;
using System.Collections.Generic;
using System.Collections;
using Lanrotec.Box.Data;
using System.Web;
using Lanrotec.Framework;

namespace Lanrotec.Box.Core
{
    public class AccountState
    {
        public static event Action<string> OnLogined;
        public static void Logout()
        {

        }

        public static string LoginPage
        {
            get
            {

                return null;

            }
        }

        public static string GetLoginPage(string to, bool showNoLoginMsg)
        {

            return null;

        }

        public static bool NeedLogin
        {
            get
            { return true; }
        }

        public static void ErrorIfNotLogin()
        {

        }

        /// <summary>
        /// 当前用户
        /// </summary>
        public static string CurrentUserIdOrEmpty { get; private set; }

        public static string CurrentUserId { get; }

        public static AccountInfo CurrentUserInfo { get; private set; }


        /// <summary>
        /// 设置当前用户
        /// </summary>
        public static void LoginBy(string userId)
        {

        }

        public static void LoginBy(User user)
        {

        }

        public static User FindUser(string userKey)
        {


            return null;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userKey">
        /// 用户名或者邮件地址或者手机地址
        /// </param>
        public static LoginResult Login(string userKey, string pwd)
        {
            return null;
        }

        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool Logined
        { get { return true; } }

        /// <summary>
        /// 检查当前用户权限
        /// </summary>
        public static void CheckManage()
        {
        }
    }

    public class AccountInfo
    {
        Hashtable attrs = new Hashtable();

        Org _org;
        Department _dept;
        public String UserId;
        User _user;
        SortedSet<String> _authority;


        public AccountInfo(String userId)
        {

        }

        public AccountInfo(User user)
        { 
                                                        }

        /// <summary>
        /// 验证密码
        /// </summary>
        public virtual bool PasswordIs(string pwd)
        {

            return true; 
                                                        }

        public Object this[Object key]
        {
            get
            {

                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// 所在的组织
        /// </summary>
        public Org Org
        {
            get
            {

                return null;
            }
        }

        /// <summary>
        /// 所在的部门
        /// </summary>
        public Department Deptartment
        {
            get
            {

                return null;
            }
        }



        public User User { get { return null;} set { } }


        /// <summary>
        /// 权限集合
        /// </summary>
        public SortedSet<String> Authority
        {
            get
            {

                return null;
            }
        }


        void LoadAuthoritys(string userId)
        {
        }

        void LoadRoleAuthoritys(string roleId)
        {
                    }
    }

}
