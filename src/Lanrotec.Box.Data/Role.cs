/*
 * Models a role that may belong to one Org and owns four lists of link rows: RoleFunction,
 * RoleModule, RolePlugin and UserRole. The OrgId key and the lanrotec_Org reference are kept in
 * step both ways. The private _settingFK flag lets the key setter detach the org without the fixup
 * then wiping the key the setter is about to store. Each list is a lazily built FixupCollection
 * whose handler sets lanrotec_Role on added rows and clears it on removed rows that still point
 * here. Name, IsManager, IsPublic and Type are plain values.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class Role
    {
        #region Fields
    
        /// <summary>
        /// True only while the OrgId setter runs. Fixupfly_Org reads it to tell a detach caused by
        /// a key change, which must keep the new key, from a direct detach, which clears OrgId.
        /// </summary>
        private bool _settingFK = false;

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// Plain string, compared by string equality when OrgId and RoleId keys are matched against
        /// it during fixups.
        /// </summary>
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string OrgId
        {
            get { return _orgId; }
            set
            {
                // The flag is set before any check so that the nested lanrotec_Org = null below
                // sees it. Example: with org A (Id "a") attached, setting OrgId to "b" detaches A.
                // The fixup then skips its OrgId = null because the flag is set, and _orgId ends
                // as "b" with no org attached.
                try
                {
                    _settingFK = true;
                    if (_orgId != value)
                    {
                        // A null org, or one whose Id already equals the new key, stays as it is,
                        // so writing the attached org's own Id keeps the link.
                        if (lanrotec_Org != null && lanrotec_Org.Id != value)
                        {
                            lanrotec_Org = null;
                        }
                        _orgId = value;
                    }
                }
                finally
                {
                    // Reset in finally so that an exception from the org's list during the detach
                    // cannot leave the flag on. A flag left on would stop later direct detaches
                    // from clearing OrgId.
                    _settingFK = false;
                }
            }
        }
        private string _orgId;
    
        public virtual string Name
        {
            get;
            set;
        }
    
        public virtual bool IsManager
        {
            get;
            set;
        }
    
        public virtual bool IsPublic
        {
            get;
            set;
        }
    
        public virtual string Type
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// Each child collection is created lazily with its handler attached. Adding a child to one
        /// of these sets its lanrotec_Role to this role.
        /// </summary>
        public virtual ICollection<RoleFunction> lanrotec_RoleFunction
        {
            get
            {
                if (_lanrotec_RoleFunction == null)
                {
                    var newCollection = new FixupCollection<RoleFunction>();
                    newCollection.CollectionChanged += Fixupfly_RoleFunction;
                    _lanrotec_RoleFunction = newCollection;
                }
                return _lanrotec_RoleFunction;
            }
            set
            {
                // The handler is moved across on replacement. A collection of another type has no
                // handler, so adding to it leaves the children's lanrotec_Role unset.
                if (!ReferenceEquals(_lanrotec_RoleFunction, value))
                {
                    var previousValue = _lanrotec_RoleFunction as FixupCollection<RoleFunction>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_RoleFunction;
                    }
                    _lanrotec_RoleFunction = value;
                    var newValue = value as FixupCollection<RoleFunction>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_RoleFunction;
                    }
                }
            }
        }
        private ICollection<RoleFunction> _lanrotec_RoleFunction;
    
        /// <summary>
        /// Uses the same lazy creation and handler swapping as lanrotec_RoleFunction, wired to
        /// Fixupfly_RoleModule.
        /// </summary>
        public virtual ICollection<RoleModule> lanrotec_RoleModule
        {
            get
            {
                if (_lanrotec_RoleModule == null)
                {
                    var newCollection = new FixupCollection<RoleModule>();
                    newCollection.CollectionChanged += Fixupfly_RoleModule;
                    _lanrotec_RoleModule = newCollection;
                }
                return _lanrotec_RoleModule;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_RoleModule, value))
                {
                    var previousValue = _lanrotec_RoleModule as FixupCollection<RoleModule>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_RoleModule;
                    }
                    _lanrotec_RoleModule = value;
                    var newValue = value as FixupCollection<RoleModule>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_RoleModule;
                    }
                }
            }
        }
        private ICollection<RoleModule> _lanrotec_RoleModule;
    
        /// <summary>
        /// Uses the same lazy creation and handler swapping, wired to Fixupfly_RolePlugin.
        /// </summary>
        public virtual ICollection<RolePlugin> lanrotec_RolePlugin
        {
            get
            {
                if (_lanrotec_RolePlugin == null)
                {
                    var newCollection = new FixupCollection<RolePlugin>();
                    newCollection.CollectionChanged += Fixupfly_RolePlugin;
                    _lanrotec_RolePlugin = newCollection;
                }
                return _lanrotec_RolePlugin;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_RolePlugin, value))
                {
                    var previousValue = _lanrotec_RolePlugin as FixupCollection<RolePlugin>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_RolePlugin;
                    }
                    _lanrotec_RolePlugin = value;
                    var newValue = value as FixupCollection<RolePlugin>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_RolePlugin;
                    }
                }
            }
        }
        private ICollection<RolePlugin> _lanrotec_RolePlugin;
    
        /// <summary>
        /// Uses the same lazy creation and handler swapping, wired to Fixupfly_UserRole.
        /// </summary>
        public virtual ICollection<UserRole> lanrotec_UserRole
        {
            get
            {
                if (_lanrotec_UserRole == null)
                {
                    var newCollection = new FixupCollection<UserRole>();
                    newCollection.CollectionChanged += Fixupfly_UserRole;
                    _lanrotec_UserRole = newCollection;
                }
                return _lanrotec_UserRole;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_UserRole, value))
                {
                    var previousValue = _lanrotec_UserRole as FixupCollection<UserRole>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_UserRole;
                    }
                    _lanrotec_UserRole = value;
                    var newValue = value as FixupCollection<UserRole>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_UserRole;
                    }
                }
            }
        }
        private ICollection<UserRole> _lanrotec_UserRole;
    
        public virtual Org lanrotec_Org
        {
            get { return _lanrotec_Org; }
            set
            {
                // Writing the org already held does nothing, so neither the org lists nor OrgId
                // change in that case.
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
        /// Keeps Org.lanrotec_Role and OrgId in step. For example, moving the role from org A to org B
        /// takes it out of A's list, adds it to B's, and sets OrgId to B's Id.
        /// </summary>
        private void Fixupfly_Org(Org previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Role.Contains(this))
            {
                previousValue.lanrotec_Role.Remove(this);
            }
    
            if (lanrotec_Org != null)
            {
                if (!lanrotec_Org.lanrotec_Role.Contains(this))
                {
                    lanrotec_Org.lanrotec_Role.Add(this);
                }
                if (OrgId != lanrotec_Org.Id)
                {
                    // Copying the Id runs the OrgId setter, which finds lanrotec_Org already
                    // matching and so leaves the reference alone.
                    OrgId = lanrotec_Org.Id;
                }
            }
            else if (!_settingFK)
            {
                // Example: with org A attached and OrgId "a", setting lanrotec_Org to null removes
                // the role from A's list and, with the flag false, sets OrgId to null. Function
                // and RoleFunction have no such branch.
                OrgId = null;
            }
        }
    
        /// <summary>
        /// When an event carries both lists, added rows are pointed here first, and then removed
        /// rows are released if they still refer to this role.
        /// </summary>
        private void Fixupfly_RoleFunction(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RoleFunction item in e.NewItems)
                {
                    item.lanrotec_Role = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RoleFunction item in e.OldItems)
                {
                    // A removed row that already belongs to another role is left alone, so moving
                    // a row between roles does not leave it detached.
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Handles RoleModule rows by the same rule as Fixupfly_RoleFunction.
        /// </summary>
        private void Fixupfly_RoleModule(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RoleModule item in e.NewItems)
                {
                    item.lanrotec_Role = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RoleModule item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Handles RolePlugin rows by the same rule as Fixupfly_RoleFunction.
        /// </summary>
        private void Fixupfly_RolePlugin(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RolePlugin item in e.NewItems)
                {
                    item.lanrotec_Role = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RolePlugin item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Handles UserRole rows by the same rule as Fixupfly_RoleFunction.
        /// </summary>
        private void Fixupfly_UserRole(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (UserRole item in e.NewItems)
                {
                    item.lanrotec_Role = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (UserRole item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }

        #endregion

    }
}
