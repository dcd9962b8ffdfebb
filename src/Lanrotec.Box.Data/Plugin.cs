/*
 * Describes a plugin through its path, name, enable flag and descriptive text, and holds two lists
 * that point back at it: the Modules whose lanrotec_Plugin refers to it and the RolePlugin rows.
 * Each list is a FixupCollection. Its change handler writes this plugin into each added item and
 * clears it from each removed item that still points here, so the item's own reference follows
 * list edits. The plain properties carry no logic.
 */
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class Plugin
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string Path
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
        /// Enable is a plain bool, so a new Plugin starts with it false until it is set.
        /// </summary>
        public virtual bool Enable
        {
            get;
            set;
        }
    
        public virtual string Description
        {
            get;
            set;
        }
    
        public virtual string Author
        {
            get;
            set;
        }
    
        public virtual string Site
        {
            get;
            set;
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// The list is created lazily with its handler. Adding a Module here sets its lanrotec_Plugin to
        /// this plugin, which also updates the module's side.
        /// </summary>
        public virtual ICollection<Module> lanrotec_Module
        {
            get
            {
                if (_lanrotec_Module == null)
                {
                    var newCollection = new FixupCollection<Module>();
                    newCollection.CollectionChanged += Fixupfly_Module;
                    _lanrotec_Module = newCollection;
                }
                return _lanrotec_Module;
            }
            set
            {
                // Replacing the list moves the handler only between FixupCollection instances. A
                // plain ICollection gets no handler, and items already in the new list keep their
                // current lanrotec_Plugin because none are visited here.
                if (!ReferenceEquals(_lanrotec_Module, value))
                {
                    var previousValue = _lanrotec_Module as FixupCollection<Module>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= Fixupfly_Module;
                    }
                    _lanrotec_Module = value;
                    var newValue = value as FixupCollection<Module>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += Fixupfly_Module;
                    }
                }
            }
        }
        private ICollection<Module> _lanrotec_Module;
    
        /// <summary>
        /// Follows the same lazy setup and handler rules as lanrotec_Module, for RolePlugin rows.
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

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// When an event carries both NewItems and OldItems, new items are processed first and then
        /// old ones. An old item is cleared only if it still refers to this plugin.
        /// </summary>
        private void Fixupfly_Module(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Module item in e.NewItems)
                {
                    item.lanrotec_Plugin = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (Module item in e.OldItems)
                {
                    // The identity check keeps a removal from undoing a later reassignment, so a
                    // module already moved to another plugin keeps that plugin.
                    if (ReferenceEquals(item.lanrotec_Plugin, this))
                    {
                        item.lanrotec_Plugin = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Applies the same rule to RolePlugin rows: each added row is pointed at this plugin, and
        /// each removed row is released only while it still refers here.
        /// </summary>
        private void Fixupfly_RolePlugin(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RolePlugin item in e.NewItems)
                {
                    item.lanrotec_Plugin = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RolePlugin item in e.OldItems)
                {
                    if (ReferenceEquals(item.lanrotec_Plugin, this))
                    {
                        item.lanrotec_Plugin = null;
                    }
                }
            }
        }

        #endregion

    }
}
