/*
 * A link entity that joins one role to one module and keeps its string keys and navigation
 * references in step by hand. Setting RoleId or ModuleId to a value that differs from the loaded
 * reference's Id drops that reference. Setting a reference moves this link from the old object's
 * lanrotec_RoleModule collection to the new one and copies the new object's Id into the matching
 * key. The role side and the module side follow the same pattern independently.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
namespace Lanrotec.Box.Data
{
    public class RoleModule
    {
        private string _roleId;
        private string _moduleId;

        public virtual string Id { get; set; }
        public virtual string RoleId
        {
            get
            {
                return _roleId;
            }
            set
            {
                // For example, with role R1 loaded and RoleId set to "R2", the reference is
                // cleared, R1's collection loses this link and RoleId becomes "R2".
                if (_roleId != value)
                {
                    // A stale reference is cleared through the lanrotec_Role setter rather than
                    // its field, so Fixupfly_Role still removes this link from the old role's
                    // collection.
                    if (lanrotec_Role != null && lanrotec_Role.Id != value)
                    {
    
                        lanrotec_Role = null;
                    }
                    _roleId = value;
                }
            }
        }
    
        public virtual string ModuleId
        {
            get
            {
                return _moduleId;
            }
            set
            {
                if (_moduleId != value)
                {
                    // Same rule as RoleId: the key wins, and clearing through the property
                    // detaches this link from the previous module.
                    if (lanrotec_Module != null && lanrotec_Module.Id != value)
                    {
    
                        lanrotec_Module = null;
                    }
                    _moduleId = value;
                }
            }
        }
    
        private Module _lanrotec_Module;
        public virtual Module lanrotec_Module
        {
            get
            {
                return _lanrotec_Module;
            }
            set
            {
                // The reference comparison means assigning the same module again does nothing and
                // does not re-run the fixup.
                if (!ReferenceEquals(_lanrotec_Module, value))
                {
                    var previousValue = _lanrotec_Module;
                    _lanrotec_Module = value;
                    // The previous module is passed so the fixup can detach this link from it
                    // after the field already holds the new value.
                    Fixupfly_Module(previousValue);
                }
            }
        }
    
        private Role _lanrotec_Role;
        public virtual Role lanrotec_Role
        {
            get
            {
                return _lanrotec_Role;
            }
            set
            {
                if (!ReferenceEquals(_lanrotec_Role, value))
                {
                    var previousValue = _lanrotec_Role;
                    _lanrotec_Role = value;
                    Fixupfly_Role(previousValue);
                }
            }
        }

        private void Fixupfly_Module(Module previousValue)
        {
            // The Contains check skips Remove when the old module's collection no longer holds
            // this link.
            if (previousValue != null && previousValue.lanrotec_RoleModule.Contains(this))
            {
                previousValue.lanrotec_RoleModule.Remove(this);
            }
    
            if (lanrotec_Module != null)
            {
                // Adding only when absent keeps the link from appearing twice in the module's
                // collection after repeated assignments.
                if (!lanrotec_Module.lanrotec_RoleModule.Contains(this))
                {
                    lanrotec_Module.lanrotec_RoleModule.Add(this);
                }
                // Compared first so the ModuleId setter, which can clear lanrotec_Module, runs only
                // when needed; with matching Ids it keeps the module.
                if (ModuleId != lanrotec_Module.Id)
                {
                    ModuleId = lanrotec_Module.Id;
                }
            }
        }
    
        /// <summary>
        /// Mirror of Fixupfly_Module for the role side, called from the lanrotec_Role setter.
        /// </summary>
        private void Fixupfly_Role(Role previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_RoleModule.Contains(this))
            {
                previousValue.lanrotec_RoleModule.Remove(this);
            }
    
            if (lanrotec_Role != null)
            {
                if (!lanrotec_Role.lanrotec_RoleModule.Contains(this))
                {
                    lanrotec_Role.lanrotec_RoleModule.Add(this);
                }
                // When the Ids differ, the RoleId setter runs with the role's own Id, so its
                // mismatch check is false and the reference just assigned is kept.
                if (RoleId != lanrotec_Role.Id)
                {
                    RoleId = lanrotec_Role.Id;
                }
            }
        }
    
    }
}
