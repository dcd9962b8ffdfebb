/*
 * Models a module in a tree: each module has an optional parent, child modules, an owning Plugin,
 * and lists of Function and RoleModule entries. The keys ParentId and PluginId and their
 * navigation references keep each other in step, and each navigation setter calls a fixup that
 * updates the collection on the other side. Child collections rewrite their items' back-references
 * through CollectionChanged handlers. The _settingFK flag marks a running key setter, so clearing
 * the parent reference from inside it does not also null the key being assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
namespace Lanrotec.Box.Data
{
    public class Module
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string PluginId
        {
            get { return _pluginId; }
            set
            {
                try
                {
                    // The finally lowers _settingFK again even if a fixup triggered by dropping
                    // the reference throws.
                    _settingFK = true;
                    if (_pluginId != value)
                    {
                        // For example, if lanrotec_Plugin.Id is "P1" and PluginId is set to "P2",
                        // the reference is cleared, Fixupfly_Plugin removes this module from P1's
                        // lanrotec_Module, and _pluginId becomes "P2". A value equal to the
                        // current key changes nothing.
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
        private string _pluginId;
    
        public virtual string Key
        {
            get;
            set;
        }
    
        public virtual string Name
        {
            get;
            set;
        }
    
        /// <summary>
        /// ParentId links to the parent Module through lanrotec_Module2. Children are listed in
        /// lanrotec_Module1.
        /// </summary>
        public virtual string ParentId
        {
            get { return _parentId; }
            set
            {
                try
                {
                    _settingFK = true;
                    if (_parentId != value)
                    {
                        // For example, with a parent whose Id is "A", setting ParentId to "B" sets
                        // lanrotec_Module2 to null, and Fixupfly_Module2 removes this module from
                        // A's children. Because _settingFK is true, it skips nulling ParentId, and
                        // _parentId then becomes "B".
                        if (lanrotec_Module2 != null && lanrotec_Module2.Id != value)
                        {
                            lanrotec_Module2 = null;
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
        private string _parentId;
    
        public virtual int Type
        {
            get;
            set;
        }
    
        public virtual string Url
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual ICollection<Function> lanrotec_Function
        {
            get
            {
                // The collection is created lazily with Fixupfly_Function attached, so every read
                // returns a live, watched collection.
                if (_lanrotec_Function == null)
                {
                    var newCollection = new FixupCollection<Function>();
                    newCollection.CollectionChanged += Fixupfly_Function;
                    _lanrotec_Function = newCollection;
                }
                return _lanrotec_Function;
            }
            set
            {
                // Swapping the collection moves the handler from the old FixupCollection to the
                // new one. A value of another ICollection type gets no handler, so its adds and
                // removes set no lanrotec_Module on Function items.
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
        private ICollection<Function> _lanrotec_Function;
    
        /// <summary>
        /// Child modules. Adding one sets its lanrotec_Module2, and removing one clears it only if it
        /// still points here.
        /// </summary>
        public virtual ICollection<Module> lanrotec_Module1
        {
            get
            {
                if (_lanrotec_Module1 == null)
                {
                    var newCollection = new FixupCollection<Module>();
                    newCollection.CollectionChanged += Fixupfly_Module1;
                    _lanrotec_Module1 = newCollection;
                }
                return _lanrotec_Module1;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_Module1, value))
                {
                    // The handler is moved as for lanrotec_Function. Only a FixupCollection keeps
                    // children's lanrotec_Module2 in step.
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
        private ICollection<Module> _lanrotec_Module1;
    
        public virtual Module lanrotec_Module2
        {
            get { return _lanrotec_Module2; }
            set
            {
                // This is the parent reference. Only a real change runs Fixupfly_Module2, which
                // updates the old and new parents' child lists and ParentId.
                if (!ReferenceEquals(_lanrotec_Module2, value))
                {
                    var previousValue = _lanrotec_Module2;
                    _lanrotec_Module2 = value;
                    Fixupfly_Module2(previousValue);
                }
            }
        }
        private Module _lanrotec_Module2;
    
        public virtual Plugin lanrotec_Plugin
        {
            get { return _lanrotec_Plugin; }
            set
            {
                // Only a real change runs Fixupfly_Plugin, which moves this module between the
                // plugins' lanrotec_Module lists and copies the plugin Id into PluginId.
                if (!ReferenceEquals(_lanrotec_Plugin, value))
                {
                    var previousValue = _lanrotec_Plugin;
                    _lanrotec_Plugin = value;
                    Fixupfly_Plugin(previousValue);
                }
            }
        }
        private Plugin _lanrotec_Plugin;
    
        public virtual ICollection<RoleModule> lanrotec_RoleModule
        {
            get
            {
                // The collection is created lazily and wired to Fixupfly_RoleModule. The setter
                // below moves the handler the same way as the other collections.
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

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// The flag is true only while the ParentId or PluginId setter body runs. Fixupfly_Module2
        /// reads it to tell a direct lanrotec_Module2 = null, which also nulls ParentId, from one
        /// caused by a key change, which must keep the new key.
        /// </summary>
        private bool _settingFK = false;
    
        private void Fixupfly_Module2(Module previousValue)
        {
            // This removes the module from the old parent's children first, then adds it once to
            // the new parent's children and copies the parent's Id into ParentId. That write goes
            // through the ParentId setter, where the ids match, so the reference just set is kept.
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
                if (ParentId != lanrotec_Module2.Id)
                {
                    ParentId = lanrotec_Module2.Id;
                }
            }
            else if (!_settingFK)
            {
                // This is reached only when the parent was cleared directly. For example,
                // lanrotec_Module2 = null on a module with ParentId "A" leaves ParentId null.
                ParentId = null;
            }
        }
    
        /// <summary>
        /// Unlike the parent fixup, setting lanrotec_Plugin to null leaves PluginId as it was. Only a
        /// non-null Plugin overwrites the key.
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
                // Writing PluginId goes through its setter; the ids are equal there, so the
                // lanrotec_Plugin reference just assigned survives.
                if (PluginId != lanrotec_Plugin.Id)
                {
                    PluginId = lanrotec_Plugin.Id;
                }
            }
        }

        private void Fixupfly_Function(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added functions are pointed at this module. A removed one is cleared only if it
            // still points here, so one already moved to another module keeps its new link.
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
        /// Adding a module sets it as a child of this one, which also moves it out of any earlier
        /// parent's lanrotec_Module1.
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
                    // A removed child still linked here loses its parent. Its own Fixupfly_Module2
                    // then runs with _settingFK false and sets its ParentId to null.
                    if (ReferenceEquals(item.lanrotec_Module2, this))
                    {
                        item.lanrotec_Module2 = null;
                    }
                }
            }
        }

        private void Fixupfly_RoleModule(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Works like Fixupfly_Function: added RoleModule items point here, and removed ones
            // are cleared only while they still reference this module.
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

        #endregion
    }
}
