/*
 * Keeps a module's relationships consistent from both ends: its plugin, its parent and child
 * modules in a tree, its functions and its role grants. Assigning a single reference stores it and
 * then runs a Fixupfly_ method that moves this module from the old owner's collection to the new
 * one's and copies the owner's Id into PluginId or ParentId. Each collection is created lazily
 * with a CollectionChanged handler that sets or clears the back reference on added and removed
 * items. Changing a key to another Id drops a loaded reference that no longer matches, and
 * _settingFK marks that window so the parent fixup keeps the new ParentId.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    
    public class Module
    {
        /// <summary>
        /// Key values, stored apart from the references so a key can hold an Id while the matching
        /// reference is null.
        /// </summary>
        private string _pluginId;
        private string _parentId;
        /// <summary>
        /// Relationship fields; the collections stay null until their property is first read.
        /// </summary>
        private ICollection<Function> _lanrotec_Function;
        private ICollection<Module> _lanrotec_Module1;
        private Module _lanrotec_Module2;
        private Plugin _lanrotec_Plugin;
        private ICollection<RoleModule> _lanrotec_RoleModule;
    
        /// <summary>
        /// True only while the PluginId or ParentId setter runs. Only Fixupfly_Module2 reads it, to
        /// tell a key change, which must keep the new key, from a direct clearing of
        /// lanrotec_Module2, which also clears ParentId. The finally blocks reset it even if a
        /// fixup throws.
        /// </summary>
        private bool _settingFK = false;
    
        public virtual string Id { get; set; }
        /// <summary>
        /// Setting a new Id drops a loaded plugin whose Id differs, which through Fixupfly_Plugin
        /// takes this module out of that plugin's lanrotec_Module; a plugin whose Id already equals
        /// the new value stays attached. Example: with lanrotec_Plugin.Id "p1", setting "p2" leaves
        /// lanrotec_Plugin null and PluginId "p2", and assigning the value PluginId already has
        /// changes nothing.
        /// </summary>
        public virtual string PluginId
        {
            get { return _pluginId; }
            set
            {
                try
                {
                    _settingFK = true;
                    if(_pluginId != value)
                    {
                        if (lanrotec_Plugin != null && lanrotec_Plugin.Id != value)
                        {
                            lanrotec_Plugin = null;
                        }
                        _pluginId = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }
        public virtual string Key { get; set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// Example: with a parent loaded whose Id is "a" and ParentId "a", setting "b" detaches
        /// that parent and ends with ParentId "b"; setting "a" again changes nothing; setting null
        /// detaches the parent as well and stores null.
        /// </summary>
        public virtual string ParentId
        {
            get { return _parentId; }
            set
            {
    
                try
                {
                    _settingFK = true;
                    if(_parentId != value)
                    {
                        // Same rule as PluginId: a parent whose Id no longer matches is detached.
                        // This also removes this module from that parent's lanrotec_Module1 children.
                        if (lanrotec_Module2 != null && lanrotec_Module2.Id != value)
                        {
                            lanrotec_Module2 = null;
                        }
                        // This runs after lanrotec_Module2 = null. With _settingFK set,
                        // Fixupfly_Module2 skips its ParentId = null, so this assignment is the
                        // final value.
                        _parentId = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }
        public virtual int Type { get; set; }
        public virtual string Url { get; set; }
    
        /// <summary>
        /// The collection is created on first read, with the fixup handler attached, so adding or
        /// removing an item always updates that item's lanrotec_Module.
        /// </summary>
        public virtual ICollection<Function> lanrotec_Function
        {
            get
            {
                if (_lanrotec_Function == null)
                {
                    var collection = new FixupCollection<Function>();
                    collection.CollectionChanged += Fixupfly_Function;
                    _lanrotec_Function = collection;
                }
                return _lanrotec_Function;
            }
            // Replacing the collection moves the handler from the old FixupCollection to the new
            // one. Items already in the new collection raise no event, so their lanrotec_Module is
            // not set here, and a collection of another type gets no handler at all.
            set
            {
                if (!ReferenceEquals(_lanrotec_Function, value))
                {
                    var previousValue = _lanrotec_Function as FixupCollection<Function>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Function;
                    }
                    _lanrotec_Function = value;
                    var newValue = value as FixupCollection<Function>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Function;
                    }
                }
            }
        }
        /// <summary>
        /// Child modules in the tree. Each child's lanrotec_Module2 points back to this module.
        /// </summary>
        public virtual ICollection<Module> lanrotec_Module1
        {
            get
            {
                if (_lanrotec_Module1 == null)
                {
                    var collection = new FixupCollection<Module>();
                    collection.CollectionChanged += Fixupfly_Module1;
                    _lanrotec_Module1 = collection;
                }
                return _lanrotec_Module1;
            }
            // Hands the handler over as lanrotec_Function's setter does; only later adds and
            // removes fix up the children's lanrotec_Module2 and ParentId.
            set
            {
                if (!ReferenceEquals(_lanrotec_Module1, value))
                {
                    var previousValue = _lanrotec_Module1 as FixupCollection<Module>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Module1;
                    }
                    _lanrotec_Module1 = value;
                    var newValue = value as FixupCollection<Module>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Module1;
                    }
                }
            }
        }
        /// <summary>
        /// Parent module in the tree. Assigning it moves this module between parents' lanrotec_Module1
        /// lists and sets ParentId.
        /// </summary>
        public virtual Module lanrotec_Module2
        {
            get { return _lanrotec_Module2; }
            set
            {
                if (!ReferenceEquals(_lanrotec_Module2, value))
                {
                    var previousValue = _lanrotec_Module2;
                    // The field is written before the fixup, so the new parent's Fixupfly_Module1,
                    // reached through the Add, sees this parent already set and its assignment
                    // returns at once.
                    _lanrotec_Module2 = value;
                    Fixupfly_Module2(previousValue);
                }
            }
        }
        /// <summary>
        /// Assigning a plugin moves this module from the old plugin's lanrotec_Module to the new
        /// one's and copies the plugin's Id into PluginId; assigning null only removes it from the
        /// old list.
        /// </summary>
        public virtual Plugin lanrotec_Plugin
        {
            get { return _lanrotec_Plugin; }
            set
            {
                if (!ReferenceEquals(_lanrotec_Plugin, value))
                {
                    var previousValue = _lanrotec_Plugin;
                    _lanrotec_Plugin = value;
                    Fixupfly_Plugin(previousValue);
                }
            }
        }
        /// <summary>
        /// Role grants on this module. Adding a RoleModule here sets its lanrotec_Module, whose
        /// fixup takes it out of its previous module's list and sets its ModuleId to this module's
        /// Id.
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
        /// Keeps the parent link in step. Adding to the new parent's lanrotec_Module1 raises
        /// Fixupfly_Module1, which sets lanrotec_Module2 to the value it already has; that is a no-op,
        /// so there is no recursion.
        /// </summary>
        private void Fixupfly_Module2(Module previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Module1.Contains(this))
            {
                previousValue.lanrotec_Module1.Remove(this);
            }
    
            if (lanrotec_Module2 != null)
            {
                if (!lanrotec_Module2.lanrotec_Module1.Contains(this))
                {
                    lanrotec_Module2.lanrotec_Module1.Add(this);
                }
                // Comparing first skips the ParentId setter when the key already matches; when it
                // differs, the setter keeps the parent because its Id equals the new value.
                if (ParentId != lanrotec_Module2.Id)
                {
                    ParentId = lanrotec_Module2.Id;
                }
            }
            else if (!_settingFK)
            {
                // Reached only when lanrotec_Module2 was cleared directly, for example by removing
                // this module from its parent's lanrotec_Module1, so the module becomes a root
                // with ParentId null.
                ParentId = null;
            }
        }
    
        /// <summary>
        /// Mirrors Fixupfly_Module2 for the plugin but has no null branch: clearing lanrotec_Plugin
        /// keeps PluginId, whereas clearing the parent clears ParentId.
        /// </summary>
        private void Fixupfly_Plugin(Plugin previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Module.Contains(this))
            {
                previousValue.lanrotec_Module.Remove(this);
            }
    
            if (lanrotec_Plugin != null)
            {
                if (!lanrotec_Plugin.lanrotec_Module.Contains(this))
                {
                    lanrotec_Plugin.lanrotec_Module.Add(this);
                }
                if (PluginId != lanrotec_Plugin.Id)
                {
                    PluginId = lanrotec_Plugin.Id;
                }
            }
        }
    
        /// <summary>
        /// Sets each added Function's lanrotec_Module to this module and, for removed ones, clears
        /// it only when it still points here, so an item already moved to another module keeps its
        /// new owner.
        /// </summary>
        private void Fixupfly_Function(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Function item in e.NewItems)
                {
                    item.lanrotec_Module = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (Function item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Module, this))
                    {
                        item.lanrotec_Module = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Added children get this module through their lanrotec_Module2 setter, which also takes
        /// them out of a previous parent's list and sets their ParentId. A removed child whose
        /// parent is still this module is cleared, and its Fixupfly_Module2 then sets its ParentId
        /// to null.
        /// </summary>
        private void Fixupfly_Module1(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Module item in e.NewItems)
                {
                    item.lanrotec_Module2 = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (Module item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Module2, this))
                    {
                        item.lanrotec_Module2 = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same pattern for role grants; clearing a removed RoleModule's lanrotec_Module leaves its
        /// ModuleId as it was, because RoleModule's fixup has no null branch.
        /// </summary>
        private void Fixupfly_RoleModule(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RoleModule item in e.NewItems)
                {
                    item.lanrotec_Module = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RoleModule item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Module, this))
                    {
                        item.lanrotec_Module = null;
                    }
                }
            }
        }
    }
}
