/*
 * Maps a department that belongs to an Org through OrgId and sits in a department tree through
 * ParentId, with lanrotec_Department2 as its parent and lanrotec_Department1 as its children.
 * Setting a navigation property runs a fixup that moves this department between the child
 * collections and copies the Id into the key. Setting a key to an Id the linked object lacks drops
 * that link. The _settingFK flag stops the parent fixup from nulling ParentId while a key setter
 * is the one clearing the reference.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class Department
    {
        #region Private fields
        /// <summary>
        /// True only while the OrgId or ParentId setter runs; Fixupfly_Department2 reads it to tell
        /// a clear caused by a key setter from a caller clearing the parent directly.
        /// </summary>
        private bool _settingFK = false;

        #endregion
	
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string OrgId
        {
            get
            {
                return _orgId;
            }
            set
            {
                try
                {
                    // The flag is set before the reference is cleared: setting lanrotec_Department2 to
                    // null triggers fixup, which would otherwise write null into ParentId.
                    _settingFK = true;
                    if (_orgId != value)
                    {
                        // The Org link is dropped only when its Id differs from the new value, so
                        // setting OrgId to the linked Org's own Id keeps the link. Clearing the
                        // link runs Fixupfly_Org, which removes this department from that Org's
                        // list before the new Id is stored.
                        if (lanrotec_Org != null && lanrotec_Org.Id != value)
                        {
                            lanrotec_Org = null;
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
        private string _orgId;
    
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
                    if (_parentId != value)
                    {
                        // Example: the parent A has Id "A" and ParentId is set to "B". The link to
                        // A is cleared, its fixup removes this department from A's children but
                        // keeps ParentId because _settingFK is true, and ParentId then becomes
                        // "B".
                        if (lanrotec_Department2 != null && lanrotec_Department2.Id != value)
                        {
                            lanrotec_Department2 = null;
                        }
                        _parentId = value;
                    }
                }
                finally
                {
                    // Resetting the flag in finally means a fixup that throws cannot leave it set;
                    // a flag left set would stop later parent clears from nulling ParentId.
                    _settingFK = false;
                }
            }
        }
        private string _parentId;
    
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
    
        public virtual string ManagerUserId
        {
            get;
            set;
        }
    
        public virtual string Type
        {
            get;
            set;
        }
    
        public virtual int IsShow
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// Child departments. Adding or removing an item here sets or clears that child's
        /// lanrotec_Department2, which in turn keeps its ParentId in step.
        /// </summary>
        public virtual ICollection<Department> lanrotec_Department1
        {
            // The first read creates the FixupCollection and hooks Fixupfly_Department1. The
            // setter moves that hook to a replacement FixupCollection and stores any other
            // ICollection without a hook.
            get
            {
                if (_lanrotec_Department1 == null)
                {
                    var newCollection = new FixupCollection<Department>();
                    newCollection.CollectionChanged += Fixupfly_Department1;
                    _lanrotec_Department1 = newCollection;
                }
                return _lanrotec_Department1;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_Department1, value))
                {
                    var previousValue = _lanrotec_Department1 as FixupCollection<Department>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Department1;
                    }
                    _lanrotec_Department1 = value;
                    var newValue = value as FixupCollection<Department>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Department1;
                    }
                }
            }
        }
        private ICollection<Department> _lanrotec_Department1;
    
        /// <summary>
        /// Assigning a different parent runs Fixupfly_Department2 with the old parent. Assigning
        /// the same instance does nothing, which also ends the chain of calls between this setter
        /// and the parent's collection fixup.
        /// </summary>
        public virtual Department lanrotec_Department2
        {
            get
            {
                return _lanrotec_Department2;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_Department2, value))
                {
                    var previousValue = _lanrotec_Department2;
                    _lanrotec_Department2 = value;
                    Fixupfly_Department2(previousValue);
                }
            }
        }
        private Department _lanrotec_Department2;
    
        /// <summary>
        /// Changing the Org runs Fixupfly_Org with the old Org so that both Orgs'
        /// lanrotec_Department lists and OrgId follow.
        /// </summary>
        public virtual Org lanrotec_Org
        {
            get
            {
                return _lanrotec_Org;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_Org, value))
                {
                    var previousValue = _lanrotec_Org;
                    _lanrotec_Org = value;
                    Fixupfly_Org(previousValue);
                }
            }
        }
        private Org _lanrotec_Org;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Moves this department from the old parent's children to the new parent's children and
        /// copies the parent's Id into ParentId. The Contains checks stop re-adding or re-removing
        /// when the collection's own fixup calls back in. A null parent clears ParentId only when
        /// no key setter is running.
        /// </summary>
        private void Fixupfly_Department2(Department previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Department1.Contains(this))
            {
                previousValue.lanrotec_Department1.Remove(this);
            }
    
            if (lanrotec_Department2 != null)
            {
                if (!lanrotec_Department2.lanrotec_Department1.Contains(this))
                {
                    lanrotec_Department2.lanrotec_Department1.Add(this);
                }
                if (ParentId != lanrotec_Department2.Id)
                {
                    // This write goes through the ParentId setter; because the parent's Id now
                    // equals the new value, that setter leaves lanrotec_Department2 in place.
                    ParentId = lanrotec_Department2.Id;
                }
            }
            else if (!_settingFK)
            {
                ParentId = null;
            }
        }
    
        /// <summary>
        /// Applies the same moving between lists and copying of the Id as the parent fixup, but
        /// against Org.lanrotec_Department and OrgId; clearing lanrotec_Org leaves OrgId unchanged.
        /// </summary>
        private void Fixupfly_Org(Org previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Department.Contains(this))
            {
                previousValue.lanrotec_Department.Remove(this);
            }
    
            if (lanrotec_Org != null)
            {
                if (!lanrotec_Org.lanrotec_Department.Contains(this))
                {
                    lanrotec_Org.lanrotec_Department.Add(this);
                }
                if (OrgId != lanrotec_Org.Id)
                {
                    OrgId = lanrotec_Org.Id;
                }
            }
        }
        /// <summary>
        /// Each added child is made to point at this department, and through Fixupfly_Department2
        /// that detaches it from any earlier parent and sets its ParentId. A removed child that
        /// still points here loses its parent, and because _settingFK is false its ParentId becomes
        /// null.
        /// </summary>
        private void Fixupfly_Department1(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Department item in e.NewItems)
                {
                    item.lanrotec_Department2 = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (Department item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Department2, this))
                    {
                        item.lanrotec_Department2 = null;
                    }
                }
            }
        }
    
        #endregion

    }
}
