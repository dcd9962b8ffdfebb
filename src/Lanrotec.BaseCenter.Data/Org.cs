/*
 * Entity for an organisation, with a self-reference for its parent and collections of child orgs,
 * departments, roles and users. A change on one side of a link is mirrored on the other side.
 * Collection changes reach the handlers wired in the getters and setters, which set or clear each
 * item's back-reference. The lanrotec_Org2 setter updates the parent's child list and ParentId
 * through Fixupfly_Org2. The loops end because every setter returns early on an unchanged value
 * and FixupCollection ignores an item already present, while _settingFK stops ParentId from being
 * cleared during its own write.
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
    /// Organisation. ParentId and lanrotec_Org2 link to the parent; lanrotec_Org1 holds the children. Setters
    /// and fixups keep both sides in step.
    /// </summary>
    public class Org
    {
        #region Primitive Properties
        
        public virtual global::System.String Id
        {
            get;
            set;
        }
    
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
                    // Set before the navigation is touched, so the fixup run by lanrotec_Org2 =
                    // null knows the key is being written here and leaves it alone. The finally
                    // block resets the flag even if a fixup throws.
                    _settingFK = true;
                    // Equal values return at once, which stops the mutual updates with lanrotec_Org2
                    // from looping.
                    if (_parentId != value)
                    {
                        // A loaded parent whose Id no longer matches is detached, which also takes
                        // this Org out of that parent's lanrotec_Org1.
                        if (this.lanrotec_Org2 != null && this.lanrotec_Org2.Id != value)
                        {
                            // Example: ParentId is set to "B" while lanrotec_Org2 is org "A". This
                            // line runs Fixupfly_Org2(A), which removes this org from
                            // A.lanrotec_Org1 and, because _settingFK is true, does not clear the
                            // key. Then "B" is stored below.
                            this.lanrotec_Org2 = null;
                        }
                        _parentId = value;
                    }
                }
                finally
                {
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
        /// Non-nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public virtual global::System.DateTime RegistTime
        {
            get;
            set;
        }
    
        public virtual global::System.Int32 Status
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual ICollection<Department> lanrotec_Department
        {
            get
            {
                if ((this._lanrotec_Department == null))
                {
                    // Built on first read and hooked to the fixup handler, so adding or removing
                    // an item updates that item's lanrotec_Org.
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.Department>();
                    newCollection.CollectionChanged += Fixupfly_Department;
                    this._lanrotec_Department = newCollection;
                }
                return this._lanrotec_Department;
            }
            set
            {
                // Replacing the collection moves the fixup handler from the old FixupCollection to
                // the new one. Any other ICollection gets no handler, so later changes to it leave
                // back-references alone. Items already in the assigned collection are not fixed up
                // either.
                if ((_lanrotec_Department != value))
                {
                    var previousCollection = _lanrotec_Department as FixupCollection<Department>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_Department;
                    }
                    _lanrotec_Department = value;
                    var newCollection = value as FixupCollection<Department>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_Department;
                    }
                }
            }
        }
        private ICollection<Department> _lanrotec_Department;
    
        /// <summary>
        /// Child orgs. Adding an org here makes it point to this one as its parent and copies this
        /// Id into its ParentId. Removing it clears both, through Fixupfly_Org1 and the child's own
        /// Fixupfly_Org2.
        /// </summary>
        public virtual ICollection<Org> lanrotec_Org1
        {
            get
            {
                if ((this._lanrotec_Org1 == null))
                {
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.Org>();
                    newCollection.CollectionChanged += Fixupfly_Org1;
                    this._lanrotec_Org1 = newCollection;
                }
                return this._lanrotec_Org1;
            }
            set
            {
                if ((_lanrotec_Org1 != value))
                {
                    var previousCollection = _lanrotec_Org1 as FixupCollection<Org>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_Org1;
                    }
                    _lanrotec_Org1 = value;
                    var newCollection = value as FixupCollection<Org>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_Org1;
                    }
                }
            }
        }
        private ICollection<Org> _lanrotec_Org1;
    
        public virtual Org lanrotec_Org2
        {
            get
            {
                return this._lanrotec_Org2;
            }
            set
            {
                // Reference comparison: only a real change runs the fixup, and the old parent is
                // passed along so it can drop this org from its children.
                if ((this._lanrotec_Org2 != value))
                {
                    Org previousValue = this._lanrotec_Org2;
                    this._lanrotec_Org2 = value;
                    Fixupfly_Org2(previousValue);
                }
            }
        }
        private Org _lanrotec_Org2;
    
        public virtual ICollection<Role> lanrotec_Role
        {
            get
            {
                if ((this._lanrotec_Role == null))
                {
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.Role>();
                    newCollection.CollectionChanged += Fixupfly_Role;
                    this._lanrotec_Role = newCollection;
                }
                return this._lanrotec_Role;
            }
            set
            {
                if ((_lanrotec_Role != value))
                {
                    var previousCollection = _lanrotec_Role as FixupCollection<Role>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_Role;
                    }
                    _lanrotec_Role = value;
                    var newCollection = value as FixupCollection<Role>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_Role;
                    }
                }
            }
        }
        private ICollection<Role> _lanrotec_Role;
    
        public virtual ICollection<User> lanrotec_User
        {
            get
            {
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
        /// True only while the ParentId setter runs on this instance. Each Org has its own flag, so
        /// it is this org's flag that Fixupfly_Org2 checks.
        /// </summary>
        private bool _settingFK = false;
    
        /// <summary>
        /// Runs after the parent reference changes. It drops this org from the old parent's
        /// children, adds it to the new parent's children if it is missing, then copies the
        /// parent's Id into ParentId. Example: setting lanrotec_Org2 to org P with Id "p" adds this
        /// org to P.lanrotec_Org1. P's handler then sets lanrotec_Org2 to P again, which returns at
        /// once because the value is unchanged. Finally ParentId becomes "p".
        /// </summary>
        private void Fixupfly_Org2(Org previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_Org1.Contains(this))
            {
                previousValue.lanrotec_Org1.Remove(this);
            }
            if ((this.lanrotec_Org2 != null))
            {
                // The Contains check stops a second add when the call came from P.lanrotec_Org1's
                // own handler, where this org is already in the list.
                if ((this.lanrotec_Org2.lanrotec_Org1.Contains(this) != true))
                {
                    this.lanrotec_Org2.lanrotec_Org1.Add(this);
                }
                // Writing through the property runs the ParentId setter, whose own check against
                // lanrotec_Org2.Id leaves the navigation in place.
                if ((this.ParentId != this.lanrotec_Org2.Id))
                {
                    this.ParentId = this.lanrotec_Org2.Id;
                }
            }
            else
                if ((_settingFK == false))
            {
                // Reached when the parent was cleared directly or by removal from the old parent's
                // list, and the key is nulled too. When the ParentId setter caused the clear,
                // _settingFK is true and the new key it is about to store is kept.
                this.ParentId = null;
            }
        }
    
        /// <summary>
        /// Added departments get this org as lanrotec_Org. Removed ones are cleared only if they
        /// still point here, so an item already moved to another org keeps its new link. A Clear
        /// reaches this handler as one removal per item through FixupCollection.
        /// </summary>
        private void Fixupfly_Department(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (Department item in e.NewItems)
                {
                    item.lanrotec_Org = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (Department item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.lanrotec_Org, this))
                    {
                        item.lanrotec_Org = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Example: when child C is removed from this list, the collection has already taken C out
        /// by the time the event fires. Setting C.lanrotec_Org2 to null runs C's Fixupfly_Org2,
        /// which finds nothing to remove and, with C's flag false, sets C.ParentId to null.
        /// </summary>
        private void Fixupfly_Org1(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (Org item in e.NewItems)
                {
                    item.lanrotec_Org2 = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (Org item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.lanrotec_Org2, this))
                    {
                        item.lanrotec_Org2 = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same pattern as the department handler, for roles.
        /// </summary>
        private void Fixupfly_Role(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (Role item in e.NewItems)
                {
                    item.lanrotec_Org = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (Role item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.lanrotec_Org, this))
                    {
                        item.lanrotec_Org = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same pattern again, for users.
        /// </summary>
        private void Fixupfly_User(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                foreach (User item in e.NewItems)
                {
                    item.lanrotec_Org = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (User item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.lanrotec_Org, this))
                    {
                        item.lanrotec_Org = null;
                    }
                }
            }
        }

        #endregion
    }
}
