/*
 * Models a function that belongs to one Module and is linked to roles through RoleFunction rows.
 * ModuleId and lanrotec_Module are kept in step: setting the reference moves this function between
 * the modules' lanrotec_Function lists and copies the module's Id into ModuleId. The
 * lanrotec_RoleFunction list is a FixupCollection. Its change handler points each added
 * RoleFunction back at this function and releases each removed one, so callers can edit either end
 * of the link and the other follows.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class Function
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string ModuleId
        {
            get { return _moduleId; }
            set
            {
                if (_moduleId != value)
                {
                    // A key that no longer matches the attached module detaches it, which also
                    // takes this function out of that module's lanrotec_Function list. Unlike
                    // Role.OrgId, this path does not reach back to clear the key.
                    if (lanrotec_Module != null && lanrotec_Module.Id != value)
                    {
                        lanrotec_Module = null;
                    }
                    _moduleId = value;
                }
            }
        }
        private string _moduleId;
    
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
    
        public virtual string Description
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual Module lanrotec_Module
        {
            get { return _lanrotec_Module; }
            set
            {
                // Writing the module already held does nothing, so no list edits or key changes
                // happen and the fixup does not run again for the same value.
                if (!ReferenceEquals(_lanrotec_Module, value))
                {
                    var previousValue = _lanrotec_Module;
                    _lanrotec_Module = value;
                    Fixupfly_Module(previousValue);
                }
            }
        }
        private Module _lanrotec_Module;
    
        public virtual ICollection<RoleFunction> lanrotec_RoleFunction
        {
            get
            {
                // Created on first read with the handler attached. A null written through the
                // setter is replaced by a fresh list on the next read, so this getter does not
                // return null.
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
                // The handler is unhooked from the old list and hooked to the new one only when
                // each is a FixupCollection. Items already in the new list are not visited, so
                // their lanrotec_Function stays as it was.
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

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Runs after the field already holds the new module. Example: moving from module M1 to M2
        /// removes this function from M1.lanrotec_Function, adds it to M2's list only if absent,
        /// then sets ModuleId to M2.Id. A null module only does the removal.
        /// </summary>
        private void Fixupfly_Module(Module previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_Function.Contains(this))
            {
                previousValue.lanrotec_Function.Remove(this);
            }
    
            if (lanrotec_Module != null)
            {
                if (!lanrotec_Module.lanrotec_Function.Contains(this))
                {
                    lanrotec_Module.lanrotec_Function.Add(this);
                }
                if (ModuleId != lanrotec_Module.Id)
                {
                    ModuleId = lanrotec_Module.Id;
                }
            }
        }
    
        private void Fixupfly_RoleFunction(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RoleFunction item in e.NewItems)
                {
                    item.lanrotec_Function = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (RoleFunction item in e.OldItems)
                {
                    // Only rows that still point here are released, so a row already moved to
                    // another function is not cleared when it leaves this list.
                    if (ReferenceEquals(item.lanrotec_Function, this))
                    {
                        item.lanrotec_Function = null;
                    }
                }
            }
        }

        #endregion

    }
}
