/*
 * Holds a signed-in user's record, organization and the set of function ids granted through roles,
 * all read from a fresh database context. Both constructors and RefreshAuthority go through Load,
 * which sets user, UserId, org and the authority set together. An indexer gives a lazily created
 * Hashtable for any per-account values. PasswordIs compares the MD5_BaseCenter.UserPassword
 * encryption of a candidate with the stored password.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Lanrotec.BaseCenter.Core.Security;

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
            using (var db = MyContext.NewDB)
            {
                // Single throws when no user, or more than one user, has this id.
                Load(db, db.User.Single(u => u.Id == userId));
            }
        }

        private void Load(BaseDataEntities db, User user)
        {
            this.user = user;
            UserId = user.Id;
            // Org stays null when no row matches the user's OrgId.
            org = db.Org.FirstOrDefault(o => o.Id == user.OrgId);
            // The SortedSet drops duplicate function ids granted by several roles; ToList runs the
            // join before the context is disposed.
            _auth = new SortedSet<string>(db.UserRole.Where(r => r.UserId == user.Id)
                .Join(db.RoleFunction, r => r.RoleId, f => f.RoleId, (r, f) => f.FunctionId).ToList());
        }

        public AccountInfo(User user)
        {
            using (var db = MyContext.NewDB)
            {
                Load(db, user);
            }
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
                // Reading a key that was never set returns null.
                return (infos ?? (infos = new Hashtable()))[key];
            }
            set
            {
                (infos ?? (infos = new Hashtable()))[key] = value;
            }
        }

        public Org Org {
            get
            {
                return org;
            }
        }

        public User User
        {
            get
            {
                return user;
            }
            // Setting User leaves UserId, Org and Authority unchanged, so RefreshAuthority still
            // reloads by the old UserId.
            set
            {
                user = value;
            }
        }

        // 判断密码是否正确
        public virtual bool PasswordIs(string pwd)
        {
            // A null pwd is checked as an empty string; false when no user is held.
            return user != null && MD5_BaseCenter.UserPassword.Encrypt(pwd ?? "") == user.Password;
        }

        public void RefreshAuthority()
        {
            using (var db = MyContext.NewDB)
            {
                Load(db, db.User.Single(u => u.Id == UserId));
            }
        }
        public SortedSet<string> Authority {
            get {
                return _auth;
            }
        }
    }
}
