using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using Lanrotec.BaseCenter.Data;

namespace Lanrotec.BaseCenter.Core
{
    public class AccountInfo
    {
        private Hashtable infos;
        private Org org;

        public string UserId;

        private User user;

        private SortedSet<string> _auth;

        public AccountInfo(string userId)
        {
        }

        public AccountInfo(User user)
        {
        }

        /// <summary>
        /// 基本信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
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

        public Org Org {
            get
            {
                return null;
            }
        }

        public User User
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        // 判断密码是否正确
        public virtual bool PasswordIs(string pwd)
        {
            return true;
        }

        public void RefreshAuthority()
        {
        }
        public SortedSet<string> Authority {
            get {
                return null;
            }
        }
    }
}
