/*
 * Keeps a role and the objects it links to consistent in memory, so either side of a relationship
 * can be edited and the other side follows. Four link collections are created lazily as
 * FixupCollection instances. Their CollectionChanged events run a matching Fixupfly_ handler,
 * which points each added item at this role and clears the role on removed items that still point
 * here. The org link works both ways: assigning lanrotec_Org calls Fixupfly_Org, which moves the
 * role between the orgs' lanrotec_Role lists and copies the org's Id into OrgId, while assigning
 * OrgId drops an org whose Id no longer matches. The _settingFK flag is raised only inside the
 * OrgId setter, and it lets these two paths call each other without undoing the key.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    
    /// <summary>
    /// Role entity within an organization. It owns its links to functions, modules, users and
    /// plugins. Adding to or removing from any of these collections updates the link's lanrotec_Role.
    /// </summary>
    public class Role
    {
        /// <summary>
        /// Backing value for OrgId. It is written only by the OrgId setter, including when
        /// Fixupfly_Org copies an org's Id through that setter.
        /// </summary>
        private string _orgId;
        /// <summary>
        /// Null until the first get, or again after null is assigned. The next get then builds a
        /// new empty FixupCollection with Fixupfly_RoleFunction attached.
        /// </summary>
        private ICollection<RoleFunction> _lanrotec_RoleFunction;
        private ICollection<RoleModule> _lanrotec_RoleModule;
        private ICollection<UserRole> _lanrotec_UserRole;
        private ICollection<RolePlugin> _lanrotec_RolePlugin;
        /// <summary>
        /// Written only by the lanrotec_Org setter, before Fixupfly_Org runs.
        /// </summary>
        private Org _lanrotec_Org;
    
        /// <summary>
        /// Set only while OrgId is assigned. It keeps Fixupfly_Org from setting OrgId to null after
        /// the setter has dropped a mismatched org.
        /// </summary>
        private bool _settingFK = false;
    
        public virtual string Id { get; set; }
        public virtual string OrgId
        {
            get { return _orgId; }
            set
            {
                try
                {
                    // Raised before any other work, so a Fixupfly_Org call made while the org is
                    // being detached sees it and leaves the key alone. The finally block lowers it
                    // even if the detach throws.
                    _settingFK = true;
                    // Strings compare by value, so assigning the same key again does nothing, and
                    // the org is not checked in that case.
                    if(_orgId != value)
                    {
                        // An org reference that disagrees with the new key is detached first,
                        // which also removes this role from that org's lanrotec_Role.
                        if (lanrotec_Org != null && lanrotec_Org.Id != value)
                        {
                            // Example: with an org whose Id is "a" and OrgId "a", setting OrgId to
                            // "b" clears the org here. Fixupfly_Org then removes the role from
                            // that org's list and skips the null assignment because the flag is
                            // up, and afterwards _orgId becomes "b".
                            lanrotec_Org = null;
                        }
                        // This is written last, so the key keeps the caller's value even though
                        // clearing the reference ran Fixupfly_Org.
                        _orgId = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }
        public virtual string Name { get; set; }
        public virtual bool IsManager { get; set; }
        public virtual bool IsPublic { get; set; }
        public virtual string Type { get; set; }
        /// <summary>
        /// 上级角色、说明与名称的拼音首字母
        /// </summary>
        public virtual string ParentId { get; set; }
        public virtual string Remark { get; set; }
        public virtual string SpellCode { get; set; }
    
        /// <summary>
        /// Function grants for this role. The getter creates the collection on first read, so it is
        /// never null while unset.
        /// </summary>
        public virtual ICollection<RoleFunction> lanrotec_RoleFunction
        {
            get
            {
                if (_lanrotec_RoleFunction == null)
                {
                    var collection = new FixupCollection<RoleFunction>();
                    collection.CollectionChanged += Fixupfly_RoleFunction;
                    _lanrotec_RoleFunction = collection;
                }
                return _lanrotec_RoleFunction;
            }
            set
            {
                // A collection that is not a FixupCollection is stored as it is, with no handler
                // attached. Its edits then no longer set lanrotec_Role on the links.
                if (!ReferenceEquals(_lanrotec_RoleFunction, value))
                {
                    // The as cast yields null for a null value or a plain collection, so only a
                    // handler this role attached earlier is detached.
                    var previousValue = _lanrotec_RoleFunction as FixupCollection<RoleFunction>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_RoleFunction;
                    }
                    // Storing null is allowed; the getter replaces it with a fresh collection on
                    // the next read.
                    _lanrotec_RoleFunction = value;
                    var newValue = value as FixupCollection<RoleFunction>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_RoleFunction;
                    }
                }
            }
        }
        /// <summary>
        /// Works the same way as lanrotec_RoleFunction, with Fixupfly_RoleModule as the handler for
        /// lazily created or assigned FixupCollection instances.
        /// </summary>
        public virtual ICollection<RoleModule> lanrotec_RoleModule
        {
            get
            {
                if (_lanrotec_RoleModule == null)
                {
                    var collection = new FixupCollection<RoleModule>();
                    collection.CollectionChanged += Fixupfly_RoleModule;
                    _lanrotec_RoleModule = collection;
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
        /// <summary>
        /// Same lazy creation and handler swap, wired to Fixupfly_UserRole.
        /// </summary>
        public virtual ICollection<UserRole> lanrotec_UserRole
        {
            get
            {
                if (_lanrotec_UserRole == null)
                {
                    var collection = new FixupCollection<UserRole>();
                    collection.CollectionChanged += Fixupfly_UserRole;
                    _lanrotec_UserRole = collection;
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
        /// <summary>
        /// Same pattern, wired to Fixupfly_RolePlugin.
        /// </summary>
        public virtual ICollection<RolePlugin> lanrotec_RolePlugin
        {
            get
            {
                if (_lanrotec_RolePlugin == null)
                {
                    var collection = new FixupCollection<RolePlugin>();
                    collection.CollectionChanged += Fixupfly_RolePlugin;
                    _lanrotec_RolePlugin = collection;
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
        /// <summary>
        /// Organization the role belongs to. Assigning it moves the role between the orgs' lanrotec_Role
        /// lists and updates OrgId.
        /// </summary>
        public virtual Org lanrotec_Org
        {
            get { return _lanrotec_Org; }
            set
            {
                // The identity check ends the chain of calls when the org's handler assigns this
                // same org back after Fixupfly_Org adds the role to its list.
                if (!ReferenceEquals(_lanrotec_Org, value))
                {
                    var previousValue = _lanrotec_Org;
                    // The field is written before Fixupfly_Org runs, because that method reads
                    // lanrotec_Org as the new org and receives the old one only as its argument.
                    _lanrotec_Org = value;
                    Fixupfly_Org(previousValue);
                }
            }
        }
    
        /// <summary>
        /// Adding to the new org's lanrotec_Role triggers that org's handler. It sets lanrotec_Role to the
        /// same object, which is a no-op, so the calls end there.
        /// </summary>
        private void Fixupfly_Org(Org previousValue)
        {
            // Contains is checked first, so a role absent from the old list causes no Remove call
            // and no change event.
            if (previousValue != null && previousValue.lanrotec_Role.Contains(this))
            {
                previousValue.lanrotec_Role.Remove(this);
            }
    
            if (lanrotec_Org != null)
            {
                // The Contains check keeps the role from being added twice when the org already
                // lists it.
                if (!lanrotec_Org.lanrotec_Role.Contains(this))
                {
                    lanrotec_Org.lanrotec_Role.Add(this);
                }
                // The copy goes through the OrgId setter. Since the org's Id now equals the new
                // value, that setter keeps the org and only writes the key.
                if (OrgId != lanrotec_Org.Id)
                {
                    OrgId = lanrotec_Org.Id;
                }
            }
            else if (!_settingFK)
            {
                // Reached when the org is cleared from outside the OrgId setter. For example,
                // role.lanrotec_Org = null with OrgId "a" leaves OrgId null, so the key and the
                // reference agree.
                OrgId = null;
            }
        }
    
        /// <summary>
        /// Runs for every change event of the FixupCollection stored in lanrotec_RoleFunction. An
        /// Add event carries only NewItems and a Remove event only OldItems. When both are present,
        /// the new items are bound first and the old ones are released after.
        /// </summary>
        private void Fixupfly_RoleFunction(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // The foreach casts each item, so an object that is not a RoleFunction throws
                // InvalidCastException.
                foreach (RoleFunction item in e.NewItems)
                {
                    item.lanrotec_Role = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RoleFunction item in e.OldItems)
                {
                    // This guard keeps a link that was already reassigned to another role from
                    // being detached from it.
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same binding rule as Fixupfly_RoleFunction, driven by the lanrotec_RoleModule
        /// collection.
        /// </summary>
        private void Fixupfly_RoleModule(object sender, NotifyCollectionChangedEventArgs e)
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
                    // As in Fixupfly_RoleFunction, a module link already moved to another role
                    // keeps that role.
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same binding rule, driven by the lanrotec_UserRole collection; every added UserRole is
        /// pointed at this role.
        /// </summary>
        private void Fixupfly_UserRole(object sender, NotifyCollectionChangedEventArgs e)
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
                    // A user link that now names another role is left untouched.
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same binding rule, driven by the lanrotec_RolePlugin collection.
        /// </summary>
        private void Fixupfly_RolePlugin(object sender, NotifyCollectionChangedEventArgs e)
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
                    // Only plugin links that still point at this role are cleared.
                    if (ReferenceEquals(item.lanrotec_Role, this))
                    {
                        item.lanrotec_Role = null;
                    }
                }
            }
        }
    }
}
