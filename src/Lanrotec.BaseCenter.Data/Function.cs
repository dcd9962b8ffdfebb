/*
 * Function is an entity with a module foreign key, a navigation to one Module and a collection of
 * RoleFunction links, and it keeps each key and navigation pair in step in memory. Assigning
 * lanrotec_Module runs Fixupfly_Module, which moves this function between the modules'
 * lanrotec_Function collections and copies the module Id into ModuleId. Writing ModuleId detaches
 * a loaded module whose Id no longer matches. The RoleFunction collection is a FixupCollection
 * whose change handler keeps each link's lanrotec_Function pointing at the function that holds it.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// 定义系统功能，每个功能定义为一个key，功能可隶属于某个模块
    /// </summary>
    public class Function
    {
        /// <summary>
        /// Plain public field, not a property, so it has no fixup and no link to Plugin.
        /// </summary>
        public string PluginId;

        #region Primitive Properties
        
        public virtual global::System.String Id
        {
            get;
            set;
        }
    
        /// <summary>
        /// Foreign key to the module. A loaded lanrotec_Module with a different Id is detached before
        /// the key changes.
        /// </summary>
        public virtual global::System.String ModuleId
        {
            get
            {
                return _moduleId;
            }
            set
            {
                // An equal value returns at once, so when Fixupfly_Module writes back the Id it
                // already holds, nothing else runs and the calls end.
                if (_moduleId != value)
                {
                    // Detaching runs Fixupfly_Module with the old module, which takes this
                    // function out of that module's lanrotec_Function. The navigation is then
                    // null, so the nested call leaves the key alone and the new value is written
                    // next.
                    if (this.lanrotec_Module != null && this.lanrotec_Module.Id != value)
                    {
                        this.lanrotec_Module = null;
                    }
                    _moduleId = value;
                }
            }
        }
        private global::System.String _moduleId;
        
        /// <summary>
        /// 关键字
        /// </summary>
        public virtual global::System.String Key
        {
            get;
            set;
        }
    
        /// <summary>
        /// 功能名称
        /// </summary>
        public virtual global::System.String Name
        {
            get;
            set;
        }
    
        /// <summary>
        /// 功能描述
        /// </summary>
        public virtual global::System.String Description
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual Module lanrotec_Module
        {
            get
            {
                return this._lanrotec_Module;
            }
            set
            {
                // Only a changed value runs the fixup, which ends the round trip through
                // Module.lanrotec_Function.
                if ((this._lanrotec_Module != value))
                {
                    Module previousValue = this._lanrotec_Module;
                    this._lanrotec_Module = value;
                    Fixupfly_Module(previousValue);
                }
            }
        }
        private Module _lanrotec_Module;
    
        public virtual ICollection<RoleFunction> lanrotec_RoleFunction
        {
            get
            {
                // The collection is built on first read and hooked to the handler, so adding or
                // removing a RoleFunction updates that link's lanrotec_Function.
                if ((this._lanrotec_RoleFunction == null))
                {
                    var newCollection = new FixupCollection<global::Lanrotec.BaseCenter.Data.RoleFunction>();
                    newCollection.CollectionChanged += Fixupfly_RoleFunction;
                    this._lanrotec_RoleFunction = newCollection;
                }
                return this._lanrotec_RoleFunction;
            }
            set
            {
                // Replacing the collection moves the handler from the old one to the new one. Only
                // a FixupCollection raises the events, so any other collection type is stored
                // without fixup.
                if ((_lanrotec_RoleFunction != value))
                {
                    var previousCollection = _lanrotec_RoleFunction as FixupCollection<RoleFunction>;
                    if ((previousCollection != null))
                    {
                        previousCollection.CollectionChanged -= Fixupfly_RoleFunction;
                    }
                    _lanrotec_RoleFunction = value;
                    var newCollection = value as FixupCollection<RoleFunction>;
                    if ((newCollection != null))
                    {
                        newCollection.CollectionChanged += Fixupfly_RoleFunction;
                    }
                }
            }
        }
        private ICollection<RoleFunction> _lanrotec_RoleFunction;

        #endregion
        #region Association Fixup
    
        /// <summary>
        /// Moves this function between the modules' lanrotec_Function collections and copies the module
        /// Id. A null module leaves ModuleId as it was.
        /// </summary>
        private void Fixupfly_Module(Module previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_Function.Contains(this))
            {
                previousValue.lanrotec_Function.Remove(this);
            }
            if ((this.lanrotec_Module != null))
            {
                if ((this.lanrotec_Module.lanrotec_Function.Contains(this) != true))
                {
                    this.lanrotec_Module.lanrotec_Function.Add(this);
                }
                // Example: ModuleId is "M1" and a module with Id "M2" is assigned. The function
                // leaves M1's list and joins M2's, and this step sets ModuleId to "M2". The
                // ModuleId setter then sees a module that matches, so it does not detach it.
                if ((this.ModuleId != this.lanrotec_Module.Id))
                {
                    this.ModuleId = this.lanrotec_Module.Id;
                }
            }
        }
    
        /// <summary>
        /// Added links point to this function. A removed link is cleared only if it still points
        /// here.
        /// </summary>
        private void Fixupfly_RoleFunction(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if ((e.NewItems != null))
            {
                // Each added link is pointed at this function, even if it was pointing at another
                // one before.
                foreach (RoleFunction item in e.NewItems)
                {
                    item.lanrotec_Function = this;
                }
            }
            if ((e.OldItems != null))
            {
                foreach (RoleFunction item in e.OldItems)
                {
                    // A link that has already been moved to another function is left as it is, so
                    // removing it here does not undo that move.
                    if (object.ReferenceEquals(item.lanrotec_Function, this))
                    {
                        item.lanrotec_Function = null;
                    }
                }
            }
        }

        #endregion
    }
}
