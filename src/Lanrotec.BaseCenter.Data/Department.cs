/*
 * Represents a department of an organisation as an entity, with key properties and navigation
 * links kept in step by fixup methods. Setting a navigation property updates the collection on the
 * other side and copies that object's Id into the key. Setting a key detaches a loaded navigation
 * whose Id differs. Child departments and users live in FixupCollections whose change events point
 * each item back at this department. _settingFK lets a ParentId change detach the parent without
 * the fixup writing null over the new key.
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
    /// 机构部门
    /// </summary>
    public class Department
    {
        #region Primitive Properties
        
        /// <summary>
        /// Key of the department.
        /// </summary>
        public virtual global::System.String Id
        {
            get;
            set;
        }
    
        /// <summary>
        /// Foreign key to the organisation. _settingFK is set here too, though only ParentId's
        /// fixup reads it.
        /// </summary>
        public virtual global::System.String OrgId
        {
            get
            {
                return _orgId;
            }
            set
            {
                try
                {
                    // Set around the change so that clearing the navigation inside this setter
                    // cannot null the key.
                    _settingFK = true;
                    // Equal values do nothing, which ends the loop when Fixupfly_Org writes the
                    // key back.
                    if (_orgId != value)
                    {
                        // Example: with Org "a" loaded and OrgId set to "b", the navigation is
                        // cleared, Fixupfly_Org takes this out of a's department list, and OrgId
                        // ends as "b" with no Org loaded.
                        if (this.lanrotec_Org != null && this.lanrotec_Org.Id != value)
                        {
                            this.lanrotec_Org = null;
                        }
                        _orgId = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }
        private global::System.String _orgId;
        
        /// <summary>
        /// Foreign key to the parent department. It follows the same rules as Org.ParentId.
        /// </summary>
        public virtual global::System.String ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                try
                {
                    // While this flag is true, Fixupfly_Department2 leaves ParentId alone when the
                    // parent is cleared below.
                    _settingFK = true;
                    if (_parentId != value)
                    {
                        // A loaded parent with a different Id is detached, which removes this
                        // department from its lanrotec_Department1.
                        if (this.lanrotec_Department2 != null && this.lanrotec_Department2.Id != value)
                        {
                            this.lanrotec_Department2 = null;
                        }
                        // Example: with parent "p" loaded and ParentId set to "q", the parent is
                        // cleared and this leaves p's children. The fixup skips nulling because
                        // _settingFK is true, and ParentId ends as "q" with no parent loaded.
                        _parentId = value;
                    }
                }
                finally
                {
                    // Cleared in finally so an exception cannot leave the flag set.
                    _settingFK = false;
                }
            }
        }
        private global::System.String _parentId;
        
        public virtual global::System.String Name
        {
            get;
            set;
        }
    
        public virtual global::System.String Address
        {
            get;
            set;
        }
    
        public virtual global::System.String Phone
        {
            get;
            set;
        }
    
        public virtual global::System.String ContactPerson
        {
            get;
            set;
        }
    
        /// <summary>
        /// Plain value with no navigation, so nothing here keeps it in step with User.IsManager.
        /// </summary>
        public virtual global::System.String ManagerUserId
        {
            get;
            set;
        }

        /// <summary>
        /// 层级（顶级为 0）、由上到下的各级编号（逗号分开，含本部门）、是否为注册用户所在的部门
        /// </summary>
        public virtual Nullable<global::System.Int32> Depth
        {
            get;
            set;
        }
        public virtual global::System.String FullParentId
        {
            get;
            set;
        }
        public virtual Nullable<global::System.Boolean> IsRegistDeparment
        {
            get;
            set;
        }
        /// <summary>
        /// 不保存：部门的连接（Connector.DataId 为部门编号）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public virtual List<Connector> AldaLor_Connectors
        {
            get;
            set;
        }
        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// Child departments. Adding one sets its lanrotec_Department2 to this.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual ICollection<Department> lanrotec_Department1
        {
            get
            {
                // Created lazily with the handler attached, so the getter never returns null.
                if ((this._lanrotec_Department1 == null))
                {
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.Department>();
                    newCollection.CollectionChanged += Fixupfly_Department1;
                    this._lanrotec_Department1 = newCollection;
                }
                return this._lanrotec_Department1;
            }
            set
            {
                if ((_lanrotec_Department1 != value))
                {
                    // Detaching the handler from the old collection stops its later changes from
                    // re-parenting departments.
                    var previousCollection = _lanrotec_Department1 as FixupCollection<Department>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_Department1;
                    }
                    _lanrotec_Department1 = value;
                    // A collection of any other type gets no handler, so adding to it leaves the
                    // children's parent links untouched.
                    var newCollection = value as FixupCollection<Department>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_Department1;
                    }
                }
            }
        }
        private ICollection<Department> _lanrotec_Department1;
    
        /// <summary>
        /// Parent department, the navigation side of ParentId.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual Department lanrotec_Department2
        {
            get
            {
                return this._lanrotec_Department2;
            }
            set
            {
                // Reference equality ends the recursion through lanrotec_Department1.
                if ((this._lanrotec_Department2 != value))
                {
                    // The old parent is kept so the fixup can remove this department from that
                    // parent's children.
                    Department previousValue = this._lanrotec_Department2;
                    this._lanrotec_Department2 = value;
                    Fixupfly_Department2(previousValue);
                }
            }
        }
        private Department _lanrotec_Department2;
    
        [Newtonsoft.Json.JsonIgnore]
        public virtual Org lanrotec_Org
        {
            get
            {
                return this._lanrotec_Org;
            }
            set
            {
                // Compares references, so assigning the same Org object again runs no fixup.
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
        public virtual ICollection<User> lanrotec_User
        {
            get
            {
                // Created lazily in the same way as lanrotec_Department1, with Fixupfly_User
                // attached.
                if ((this._lanrotec_User == null))
                {
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.User>();
                    newCollection.CollectionChanged += Fixupfly_User;
                    this._lanrotec_User = newCollection;
                }
                return this._lanrotec_User;
            }
            set
            {
                if ((_lanrotec_User != value))
                {
                    // Swaps the handler in the same way as lanrotec_Department1; a value that is
                    // not a FixupCollection gets no handler.
                    var previousCollection = _lanrotec_User as FixupCollection<User>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_User;
                    }
                    _lanrotec_User = value;
                    var newCollection = value as FixupCollection<User>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_User;
                    }
                }
            }
        }
        private ICollection<User> _lanrotec_User;

        #endregion
        #region Association Fixup
    
        /// <summary>
        /// True only inside the OrgId and ParentId setters, and reset in their finally blocks.
        /// </summary>
        private bool _settingFK = false;
    
        /// <summary>
        /// Re-parents this department in both collections and syncs ParentId. Clearing the
        /// navigation nulls ParentId unless a ParentId set is in progress.
        /// </summary>
        private void Fixupfly_Department2(Department previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_Department1.Contains(this))
            {
                // Removing raises Fixupfly_Department1 on the old parent, which leaves this
                // department alone because its parent field already holds the new value.
                previousValue.lanrotec_Department1.Remove(this);
            }
            if ((this.lanrotec_Department2 != null))
            {
                // The Contains check stops a double add. The Add raises Fixupfly_Department1,
                // whose assignment back is a no-op because the parent is already set.
                if ((this.lanrotec_Department2.lanrotec_Department1.Contains(this) != true))
                {
                    this.lanrotec_Department2.lanrotec_Department1.Add(this);
                }
                if ((this.ParentId != this.lanrotec_Department2.Id))
                {
                    // Going through the ParentId setter keeps the parent loaded, because the Ids
                    // now match.
                    this.ParentId = this.lanrotec_Department2.Id;
                }
            }
            else
                if ((_settingFK == false))
            {
                // Example: clearing the parent directly, with _settingFK false, sets ParentId to
                // null. Clearing it from inside the ParentId setter keeps the new key.
                this.ParentId = null;
            }
        }
    
        /// <summary>
        /// Keeps Org.lanrotec_Department and OrgId in step. Unlike the parent link, a null Org leaves
        /// OrgId as it was.
        /// </summary>
        private void Fixupfly_Org(Org previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_Department.Contains(this))
            {
                previousValue.lanrotec_Department.Remove(this);
            }
            if ((this.lanrotec_Org != null))
            {
                if ((this.lanrotec_Org.lanrotec_Department.Contains(this) != true))
                {
                    this.lanrotec_Org.lanrotec_Department.Add(this);
                }
                if ((this.OrgId != this.lanrotec_Org.Id))
                {
                    // Going through the OrgId setter keeps lanrotec_Org loaded, because the Ids
                    // now match.
                    this.OrgId = this.lanrotec_Org.Id;
                }
            }
        }
    
        /// <summary>
        /// Added children get this as their parent. A removed child is unlinked only if it still
        /// points here.
        /// </summary>
        private void Fixupfly_Department1(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (Department item in e.NewItems)
                {
                    // If an item still belongs to another department, setting its parent removes
                    // it from that department's children through Fixupfly_Department2.
                    item.lanrotec_Department2 = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (Department item in e.OldItems)
                {
                    // Example: moving child C from A to B removes C from A's children while C
                    // already points at B, so this check leaves C's parent as B.
                    if (object.ReferenceEquals(item.lanrotec_Department2, this))
                    {
                        item.lanrotec_Department2 = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Added users get this as their department. Removed users are unlinked only if they still
        /// point here.
        /// </summary>
        private void Fixupfly_User(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (User item in e.NewItems)
                {
                    // If a user is still listed under another department, User's fixup moves the
                    // user out of that list.
                    item.lanrotec_Department = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (User item in e.OldItems)
                {
                    // Works like the check for child departments: a user already moved to another
                    // department keeps that new link.
                    if (object.ReferenceEquals(item.lanrotec_Department, this))
                    {
                        item.lanrotec_Department = null;
                    }
                }
            }
        }

        #endregion
    }
}
