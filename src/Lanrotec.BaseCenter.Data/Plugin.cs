/*
 * Holds a plugin's descriptive fields and two lazily created collections, one of modules and one
 * of role grants. Each collection is a FixupCollection whose CollectionChanged handler pushes this
 * plugin into an added item's lanrotec_Plugin. On the module side, Module.lanrotec_Plugin does the
 * reverse and adds the module to this list. The handler's assignment back to the same plugin is
 * then a no-op, which ends the exchange.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    
    /// <summary>
    /// Plugin entity. It owns modules and role grants. Both collections keep each item's lanrotec_Plugin
    /// in step.
    /// </summary>
    public class Plugin
    {
        /// <summary>
        /// Null until the matching property is first read, which creates a FixupCollection and
        /// attaches its handler.
        /// </summary>
        private ICollection<Module> _lanrotec_Module;
        private ICollection<RolePlugin> _lanrotec_RolePlugin;
    
        public virtual string Id { get; set; }
        public virtual string Path { get; set; }
        public virtual string Name { get; set; }
        public virtual bool Enable { get; set; }
        public virtual string Description { get; set; }
        public virtual string Author { get; set; }
        public virtual string Site { get; set; }
    
        /// <summary>
        /// Modules of this plugin. Adding a module sets its lanrotec_Plugin and its PluginId. Removing
        /// it clears only the reference; PluginId is kept.
        /// </summary>
        public virtual ICollection<Module> lanrotec_Module
        {
            get
            {
                if (_lanrotec_Module == null)
                {
                    var collection = new FixupCollection<Module>();
                    collection.CollectionChanged += Fixupfly_Module;
                    _lanrotec_Module = collection;
                }
                return _lanrotec_Module;
            }
            // Swapping in another collection moves the handler over; modules already in it get no
            // fixup, and a collection that is not a FixupCollection is left without a handler.
            set
            {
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
        /// <summary>
        /// Role grants on this plugin, created on first read with Fixupfly_RolePlugin attached; the
        /// setter hands the handler over the same way lanrotec_Module's does.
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
        /// An added module gets this plugin through its lanrotec_Plugin setter, which first takes
        /// it out of its previous plugin's list and then copies this plugin's Id into PluginId.
        /// Example: B.lanrotec_Module.Add(M) for a module M of plugin A removes M from
        /// A.lanrotec_Module and sets M.PluginId to B.Id.
        /// </summary>
        private void Fixupfly_Module(object sender, NotifyCollectionChangedEventArgs e)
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
                    // An item that now belongs to another plugin keeps that plugin as its
                    // lanrotec_Plugin.
                    if (ReferenceEquals(item.lanrotec_Plugin, this))
                    {
                        item.lanrotec_Plugin = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same rule for role grants: lanrotec_Plugin is set on add, and cleared on remove only when it
        /// still points here.
        /// </summary>
        private void Fixupfly_RolePlugin(object sender, NotifyCollectionChangedEventArgs e)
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
    }
}
