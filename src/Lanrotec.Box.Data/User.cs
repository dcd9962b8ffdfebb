/*
 * Maps a user row with org and department ids, login and contact fields, a Password string, a
 * nullable IsDiskManager flag, an integer Status and an IsManager flag, all as plain
 * auto-properties.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class User
    {
	
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string OrgId
        {
            get;
            set;
        }
    
        public virtual string LoginName
        {
            get;
            set;
        }
    
        public virtual string NickName
        {
            get;
            set;
        }
    
        public virtual string Email
        {
            get;
            set;
        }
    
        public virtual string Password
        {
            get;
            set;
        }
    
        public virtual string MobilePhone
        {
            get;
            set;
        }
    
        public virtual string Sex
        {
            get;
            set;
        }
    
        /// <summary>
        /// Nullable, unlike IsManager, so null is a third state distinct from false; checks need to
        /// handle it, for example with == true or GetValueOrDefault().
        /// </summary>
        public virtual Nullable<bool> IsDiskManager
        {
            get;
            set;
        }
    
        public virtual string DepartmentId
        {
            get;
            set;
        }
    
        public virtual int Status
        {
            get;
            set;
        }
    
        public virtual bool IsManager
        {
            get;
            set;
        }

        #endregion

    }
}
