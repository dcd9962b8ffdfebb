/*
 * Models an organization tree and its roles and departments, and keeps both ends of every link in
 * step in memory. A child points up through lanrotec_Org2 and ParentId, and the parent lists it in
 * lanrotec_Org1. Setting a reference property runs a Fixup method: it removes this Org from the
 * old parent's collection, adds it to the new one and copies the parent's Id into ParentId.
 * Changes that a collection reports through CollectionChanged run a handler that sets or clears
 * the item's reference back. Setting ParentId to a different Id drops a parent whose Id no longer
 * matches, and _settingFK stops that drop from clearing the key being assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 组织，比如技术部，讲师团等。
    /// </summary>
    public class Org
    {
        /// <summary>
        /// True only while the ParentId setter runs; Fixupfly_Org2 reads it to tell a parent
        /// detached by a key change from a parent cleared directly.
        /// </summary>
        private bool _settingFK;

        #region 主属性

        public virtual string Id
        {
            get;
            set;
        }

        private string _parentId;
        public virtual string ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                try
                {
                    _settingFK = true;
                    // Assigning the key already held is a no-op, so the parent reference is left
                    // alone.
                    if (_parentId != value)
                    {
                        // Setting ParentId to another value detaches the current parent lanrotec_Org2;
                        // the fixup then keeps the new ParentId.
                        if (this.lanrotec_Org2 != null && this.lanrotec_Org2.Id != value)
                        {
                            // Example: the parent has Id "A" and ParentId is set to "B". Clearing
                            // the reference removes this Org from A's children, and because
                            // _settingFK is true, Fixupfly_Org2 does not null the key, so "B" is
                            // stored next. A parent whose Id already equals the new key is kept.
                            this.lanrotec_Org2 = null;
                        }
                        _parentId = value;
                    }
                }
                finally
                {
                    // Reset in finally so the flag cannot stay set if a fixup throws; a stuck flag
                    // would stop later direct clears of lanrotec_Org2 from nulling ParentId.
                    _settingFK = false;
                }
            }
        }

        public virtual string Name
        {
            get;
            set;
        }

        public virtual string Address
        {
            get;
            set;
        }

        public virtual string Phone
        {
            get;
            set;
        }

        public virtual string ContactPerson
        {
            get;
            set;
        }
    
        public virtual DateTime RegistTime
        {
            get;
            set;
        }

        public virtual int Status
        {
            get;
            set;
        }
        #endregion

        #region 导航属性

        /// <summary>
        /// lanrotec_Org1 holds the child organizations, whose lanrotec_Org2 and ParentId point at this Org.
        /// </summary>
        private ICollection<Org> _lanrotec_Org1;
        /// <summary>
        /// Created lazily with the handler already attached, so each child whose addition the
        /// collection reports gets its lanrotec_Org2 and ParentId pointed here.
        /// </summary>
        public virtual ICollection<Org> lanrotec_Org1
        {
            get
            {
                if (_lanrotec_Org1 == null)
                {
                    var newCollection = new FixupCollection<Org>();
                    newCollection.CollectionChanged += Fixupfly_Org1;
                    _lanrotec_Org1 = newCollection;
                }
                return _lanrotec_Org1;
            }
            set
            {
                // Replacing the collection moves the handler from the old FixupCollection to the
                // new one. A value of any other ICollection type gets no handler, so changes to it
                // are not mirrored onto the items. Items already in either collection are not
                // touched.
                if (!object.ReferenceEquals(_lanrotec_Org1, value))
                {
                    var previousValue = _lanrotec_Org1 as FixupCollection<Org>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Org1;
                    }
                    _lanrotec_Org1 = value;
                    var newValue = value as FixupCollection<Org>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Org1;
                    }
                }
            }
        }
    
        /// <summary>
        /// lanrotec_Org2 is the parent organization; null makes this a top-level Org.
        /// </summary>
        private Org _lanrotec_Org2;
        public virtual Org lanrotec_Org2
        {
            get
            {
                return _lanrotec_Org2;
            }
            set
            {
                // Same-reference assignments return early. This, together with the Contains checks
                // in the fixups, stops the two sides from calling each other without end.
                if (!object.ReferenceEquals(_lanrotec_Org2, value))
                {
                    var previousValue = _lanrotec_Org2;
                    _lanrotec_Org2 = value;
                    Fixupfly_Org2(previousValue);
                }
            }
        }
    
        /// <summary>
        /// Roles and departments hang off this Org in the same way: their handlers below set each
        /// added item's lanrotec_Org to this Org and clear it on removal only while it still points
        /// here.
        /// </summary>
        private ICollection<Role> _lanrotec_Role;
        public virtual ICollection<Role> lanrotec_Role
        {
            get
            {
                if (_lanrotec_Role == null)
                {
                    var newCollection = new FixupCollection<Role>();
                    newCollection.CollectionChanged += Fixupfly_Role;
                    _lanrotec_Role = newCollection;
                }
                return _lanrotec_Role;
            }
            set
            {
                if (!object.ReferenceEquals(_lanrotec_Role, value))
                {
                    var previousValue = _lanrotec_Role as FixupCollection<Role>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Role;
                    }
                    _lanrotec_Role = value;
                    var newValue = value as FixupCollection<Role>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Role;
                    }
                }
            }
        }
    
        private ICollection<Department> _lanrotec_Department;
        public virtual ICollection<Department> lanrotec_Department
        {
            get
            {
                if (_lanrotec_Department == null)
                {
                    var newCollection = new FixupCollection<Department>();
                    newCollection.CollectionChanged += Fixupfly_Department;
                    _lanrotec_Department = newCollection;
                }
                return _lanrotec_Department;
            }
            set
            {
                if (!object.ReferenceEquals(_lanrotec_Department, value))
                {
                    var previousValue = _lanrotec_Department as FixupCollection<Department>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Department;
                    }
                    _lanrotec_Department = value;
                    var newValue = value as FixupCollection<Department>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Department;
                    }
                }
            }
        }

        #endregion
        #region 关联修正

        /// <summary>
        /// Runs after _lanrotec_Org2 already holds the new value. It removes this Org from the old
        /// parent's children, adds it to the new parent's children if it is absent and copies the
        /// parent's Id into ParentId. With no new parent it nulls ParentId, unless the ParentId
        /// setter is running.
        /// </summary>
        private void Fixupfly_Org2(Org previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Org1.Contains(this))
            {
                previousValue.lanrotec_Org1.Remove(this);
            }
            if (lanrotec_Org2 != null)
            {
                if (!lanrotec_Org2.lanrotec_Org1.Contains(this))
                {
                    lanrotec_Org2.lanrotec_Org1.Add(this);
                }
                if (ParentId != lanrotec_Org2.Id)
                {
                    ParentId = lanrotec_Org2.Id;
                }
            }
            else if (!_settingFK)
            {
                this.ParentId = null;
            }
        }
    
        /// <summary>
        /// Each added Org takes this Org as its parent. Each removed Org loses its parent only if
        /// it still points here, so a child that has already moved to another parent keeps that
        /// link.
        /// </summary>
        private void Fixupfly_Org1(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Org item in e.NewItems)
                {
                    item.lanrotec_Org2 = this;
                }
            }
            if (e.OldItems != null)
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
    
        private void Fixupfly_Role(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Role item in e.NewItems)
                {
                    item.lanrotec_Org = this;
                }
            }
            if (e.OldItems != null)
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
    
        private void Fixupfly_Department(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Department item in e.NewItems)
                {
                    item.lanrotec_Org = this;
                }
            }
            if (e.OldItems != null)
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

        #endregion
    }
}
