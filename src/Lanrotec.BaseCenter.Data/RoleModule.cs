/*
 * Ties a role to a module through RoleId and ModuleId plus the references lanrotec_Role and
 * lanrotec_Module. Assigning a reference moves this link between the old and new object's
 * lanrotec_RoleModule collections and copies the Id into the key, while Module's own collection
 * handler sets lanrotec_Module when a link is added from the module side. Changing a key to
 * another Id drops a loaded reference whose Id differs.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public class RoleModule
    {
        private string _roleId;
        private string _moduleId;
        private Module _lanrotec_Module;
        private Role _lanrotec_Role;
    
        public virtual string Id { get; set; }
        /// <summary>
        /// Example: with lanrotec_Role.Id "r1", setting RoleId to "r2" sets lanrotec_Role to null,
        /// which takes this link out of that role's lanrotec_RoleModule, then stores "r2".
        /// </summary>
        public virtual string RoleId
        {
            get { return _roleId; }
            set
            {
                if (_roleId != value)
                {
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
            get { return _moduleId; }
            set
            {
                if (_moduleId != value)
                {
                    if (lanrotec_Module != null && lanrotec_Module.Id != value)
                    {
                        // Clearing lanrotec_Module removes this link from that module's list;
                        // Module's handler then finds the link's lanrotec_Module already null and
                        // leaves it alone.
                        lanrotec_Module = null;
                    }
                    _moduleId = value;
                }
            }
        }
    
        public virtual Module lanrotec_Module
        {
            get { return _lanrotec_Module; }
            set
            {
                if (!ReferenceEquals(_lanrotec_Module, value))
                {
                    var previousValue = _lanrotec_Module;
                    _lanrotec_Module = value;
                    Fixupfly_Module(previousValue);
                }
            }
        }
        public virtual Role lanrotec_Role
        {
            get { return _lanrotec_Role; }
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
    
        /// <summary>
        /// The link moves from the old module's lanrotec_RoleModule to the new module's. Clearing the
        /// reference leaves ModuleId unchanged.
        /// </summary>
        private void Fixupfly_Module(Module previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_RoleModule.Contains(this))
            {
                previousValue.lanrotec_RoleModule.Remove(this);
            }
    
            if (lanrotec_Module != null)
            {
                if (!lanrotec_Module.lanrotec_RoleModule.Contains(this))
                {
                    // Adding raises Module's handler, which assigns this same module to
                    // lanrotec_Module; that assignment is a no-op because the field already holds
                    // it.
                    lanrotec_Module.lanrotec_RoleModule.Add(this);
                }
                if (ModuleId != lanrotec_Module.Id)
                {
                    ModuleId = lanrotec_Module.Id;
                }
            }
        }
    
        /// <summary>
        /// Same steps as Fixupfly_Module for the role side: out of the old role's
        /// lanrotec_RoleModule, into the new one's, then RoleId follows the role's Id. A null role
        /// leaves RoleId unchanged.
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
                if (RoleId != lanrotec_Role.Id)
                {
                    RoleId = lanrotec_Role.Id;
                }
            }
        }
    }
}
