/*
 * Represents a user of an organisation or department as an entity, with key properties and
 * navigation links kept in step by fixup methods. Setting lanrotec_Department or lanrotec_Org
 * moves this user between the matching user collections and copies the target's Id into
 * DepartmentId or OrgId. Setting a key detaches a loaded navigation that has another Id. UserRole
 * rows live in a FixupCollection whose change events point each row at this user. Unlike
 * Department, no flag guards the keys, because the User fixups never write a null key.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// 组织机构（单位或部门）的用户，用户可属于某个机构或部门
    /// </summary>
    public class User
    {
        #region Primitive Properties
        
        public virtual global::System.String Id
        {
            get;
            set;
        }
    
        /// <summary>
        /// 所属组织机构的标识
        /// </summary>
        public virtual global::System.String OrgId
        {
            // OrgId and DepartmentId are separate keys; nothing in this class checks that the
            // department belongs to the same organisation.
            get
            {
                return _orgId;
            }
            set
            {
                // Equal values return at once. A loaded lanrotec_Org with another Id is detached before
                // the new key is stored.
                if (_orgId != value)
                {
                    // Example: with Org "a" loaded and OrgId set to "b", lanrotec_Org is cleared.
                    // Its fixup takes this user out of a's user list and leaves the key alone, and
                    // then OrgId becomes "b".
                    if (this.lanrotec_Org != null && this.lanrotec_Org.Id != value)
                    {
                        this.lanrotec_Org = null;
                    }
                    _orgId = value;
                }
            }
        }
        private global::System.String _orgId;
        
        /// <summary>
        /// 所属部门的标识
        /// </summary>
        public virtual global::System.String DepartmentId
        {
            get
            {
                return _departmentId;
            }
            set
            {
                // Same rule as OrgId, for the department link.
                if (_departmentId != value)
                {
                    // Clearing the department runs Fixupfly_Department, which takes this user out
                    // of the old department's lanrotec_User. Department's Fixupfly_User then sees
                    // the user no longer points there and leaves it alone.
                    if (this.lanrotec_Department != null && this.lanrotec_Department.Id != value)
                    {
                        this.lanrotec_Department = null;
                    }
                    // The key is stored last, so it holds the new value even though the navigation
                    // is now null.
                    _departmentId = value;
                }
            }
        }
        private global::System.String _departmentId;
        
        public virtual global::System.String Email
        {
            get;
            set;
        }
    
        public virtual global::System.String LoginName
        {
            get;
            set;
        }
    
        /// <summary>
        /// 姓名
        /// </summary>
        public virtual global::System.String NickName
        {
            get;
            set;
        }
    
        /// <summary>
        /// 性别
        /// </summary>
        public virtual global::System.String Sex
        {
            get;
            set;
        }
    
        /// <summary>
        /// 密码
        /// </summary>
        public virtual global::System.String Password
        {
            get;
            set;
        }
    
        public virtual global::System.String MobilePhone
        {
            get;
            set;
        }
    
        public virtual global::System.Boolean EmailVerified
        {
            get;
            set;
        }
    
        public virtual Nullable<global::System.DateTime> RegisterTime
        {
            get;
            set;
        }
    
        public virtual global::System.Int32 Status
        {
            get;
            set;
        }
    
        /// <summary>
        /// 指示其是否为经理
        /// </summary>
        public virtual global::System.Boolean IsManager
        {
            get;
            set;
        }

        /// <summary>
        /// 头像地址
        /// </summary>
        public virtual global::System.String IconUri
        {
            get;
            set;
        }
        /// <summary>
        /// 姓名的拼音首字母与全拼
        /// </summary>
        public virtual global::System.String PinYin
        {
            get;
            set;
        }
        public virtual global::System.String QPinYin
        {
            get;
            set;
        }
        /// <summary>
        /// 所在地区、地址与注册时填写的推广码
        /// </summary>
        public virtual global::System.String AreaId
        {
            get;
            set;
        }
        public virtual global::System.String Address
        {
            get;
            set;
        }
        public virtual global::System.String PromotionCode
        {
            get;
            set;
        }
        /// <summary>
        /// 不保存：保存用户时提交的角色编号（逗号分开，角色在 UserRole 中）与主角色编号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public virtual global::System.String DataRight
        {
            get;
            set;
        }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public virtual global::System.String MainRoleID
        {
            get;
            set;
        }
        #endregion

        #region Navigation Properties
    
        [Newtonsoft.Json.JsonIgnore]
        public virtual Department lanrotec_Department
        {
            get
            {
                return this._lanrotec_Department;
            }
            set
            {
                // Changing the department runs the fixup, which moves this user between the
                // Department.lanrotec_User collections.
                if ((this._lanrotec_Department != value))
                {
                    // The previous department is passed on so the fixup can remove this user from
                    // its user list.
                    Department previousValue = this._lanrotec_Department;
                    this._lanrotec_Department = value;
                    Fixupfly_Department(previousValue);
                }
            }
        }
        private Department _lanrotec_Department;
    
        [Newtonsoft.Json.JsonIgnore]
        public virtual Org lanrotec_Org
        {
            get
            {
                return this._lanrotec_Org;
            }
            set
            {
                // Compares references, so assigning the same Org object again does nothing.
                if ((this._lanrotec_Org != value))
                {
                    Org previousValue = this._lanrotec_Org;
                    this._lanrotec_Org = value;
                    Fixupfly_Org(previousValue);
                }
            }
        }
        private Org _lanrotec_Org;
    
        [Newtonsoft.Json.JsonIgnore]
        public virtual ICollection<UserRole> lanrotec_UserRole
        {
            get
            {
                // Created lazily with Fixupfly_UserRole attached, so the getter never returns
                // null.
                if ((this._lanrotec_UserRole == null))
                {
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.UserRole>();
                    newCollection.CollectionChanged += Fixupfly_UserRole;
                    this._lanrotec_UserRole = newCollection;
                }
                return this._lanrotec_UserRole;
            }
            set
            {
                if ((_lanrotec_UserRole != value))
                {
                    // The handler moves from the old collection to the new one. A value that is
                    // not a FixupCollection gets no handler, so its changes do not touch the rows'
                    // user links.
                    var previousCollection = _lanrotec_UserRole as FixupCollection<UserRole>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_UserRole;
                    }
                    _lanrotec_UserRole = value;
                    var newCollection = value as FixupCollection<UserRole>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_UserRole;
                    }
                }
            }
        }
        private ICollection<UserRole> _lanrotec_UserRole;

        #endregion
        #region Association Fixup
    
        /// <summary>
        /// Keeps Department.lanrotec_User and DepartmentId in step. A null department leaves
        /// DepartmentId as it was.
        /// </summary>
        private void Fixupfly_Department(Department previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_User.Contains(this))
            {
                // Removing raises Department's Fixupfly_User, which finds this user already
                // pointing elsewhere and keeps the new link.
                previousValue.lanrotec_User.Remove(this);
            }
            if ((this.lanrotec_Department != null))
            {
                // The Contains check stops a double add. The Add raises Fixupfly_User, whose
                // assignment back is a no-op because the department is already set.
                if ((this.lanrotec_Department.lanrotec_User.Contains(this) != true))
                {
                    this.lanrotec_Department.lanrotec_User.Add(this);
                }
                if ((this.DepartmentId != this.lanrotec_Department.Id))
                {
                    // Going through the DepartmentId setter keeps the navigation loaded, because
                    // the Ids now match.
                    this.DepartmentId = this.lanrotec_Department.Id;
                }
            }
        }
    
        /// <summary>
        /// Same as Fixupfly_Department, for the organisation link.
        /// </summary>
        private void Fixupfly_Org(Org previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_User.Contains(this))
            {
                previousValue.lanrotec_User.Remove(this);
            }
            if ((this.lanrotec_Org != null))
            {
                if ((this.lanrotec_Org.lanrotec_User.Contains(this) != true))
                {
                    this.lanrotec_Org.lanrotec_User.Add(this);
                }
                if ((this.OrgId != this.lanrotec_Org.Id))
                {
                    // Works like the DepartmentId write-back: the OrgId setter keeps lanrotec_Org
                    // because the Ids match.
                    this.OrgId = this.lanrotec_Org.Id;
                }
            }
        }
    
        /// <summary>
        /// Added UserRole rows point to this user. A removed row is unlinked only if it still
        /// points here.
        /// </summary>
        private void Fixupfly_UserRole(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (UserRole item in e.NewItems)
                {
                    // Each added row is pointed at this user, even if it pointed at another user
                    // before.
                    item.lanrotec_User = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (UserRole item in e.OldItems)
                {
                    // The reference check skips a row that was already moved to another user
                    // before its removal here.
                    if (object.ReferenceEquals(item.lanrotec_User, this))
                    {
                        item.lanrotec_User = null;
                    }
                }
            }
        }

        #endregion
    }

}
