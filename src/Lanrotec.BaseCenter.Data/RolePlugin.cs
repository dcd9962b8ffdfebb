/*
 * Link row between one role and one plugin, holding both foreign keys and both navigation
 * references. Setting a reference updates that object's lanrotec_RolePlugin list and copies its Id
 * into the matching key. Setting a key to a different Id first detaches a loaded reference.
 * Clearing a reference removes the row from the old list but leaves the key as it was.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Linq;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// 角色Role与插件Plugin之间的对应关系
    /// </summary>
    public class RolePlugin
    {

        #region Primitive Properties
        
        public virtual global::System.String Id
        {
            get;
            set;
        }
    
        /// <summary>
        /// Foreign key to the role. A loaded lanrotec_Role with a different Id is detached first, so key
        /// and navigation cannot disagree.
        /// </summary>
        public virtual global::System.String RoleId
        {
            get
            {
                return _roleId;
            }
            set
            {
                if (_roleId != value)
                {
                    if (this.lanrotec_Role != null && this.lanrotec_Role.Id != value)
                    {
                        this.lanrotec_Role = null;
                    }
                    _roleId = value;
                }
            }
        }
        private global::System.String _roleId;
        
        public virtual global::System.String PluginId
        {
            get
            {
                return _pluginId;
            }
            set
            {
                // Example: PluginId is set to "p2" while lanrotec_Plugin has Id "p1". The plugin
                // is set to null, which removes this row from p1's lanrotec_RolePlugin, and then
                // "p2" is stored. The new plugin is not loaded here.
                if (_pluginId != value)
                {
                    if (this.lanrotec_Plugin != null && this.lanrotec_Plugin.Id != value)
                    {
                        this.lanrotec_Plugin = null;
                    }
                    _pluginId = value;
                }
            }
        }
        private global::System.String _pluginId;

        #endregion

        #region Navigation Properties
    
        public virtual Plugin lanrotec_Plugin
        {
            get
            {
                return this._lanrotec_Plugin;
            }
            set
            {
                // Only a changed value runs the fixup. That check ends the round trip through
                // Plugin.lanrotec_RolePlugin.
                if ((this._lanrotec_Plugin != value))
                {
                    Plugin previousValue = this._lanrotec_Plugin;
                    this._lanrotec_Plugin = value;
                    Fixupfly_Plugin(previousValue);
                }
            }
        }
        private Plugin _lanrotec_Plugin;
    
        public virtual Role lanrotec_Role
        {
            get
            {
                return this._lanrotec_Role;
            }
            set
            {
                // Same change check as lanrotec_Plugin; the old role goes to Fixupfly_Role so it
                // can drop this row.
                if ((this._lanrotec_Role != value))
                {
                    Role previousValue = this._lanrotec_Role;
                    this._lanrotec_Role = value;
                    Fixupfly_Role(previousValue);
                }
            }
        }
        private Role _lanrotec_Role;

        #endregion
        #region Association Fixup
    
        /// <summary>
        /// Moves this row from the old plugin's list to the new one's and keeps PluginId in step.
        /// Example: setting lanrotec_Plugin to P with Id "p" adds this row to
        /// P.lanrotec_RolePlugin. It then writes "p" through the PluginId setter, which sees the
        /// matching Id and keeps P attached.
        /// </summary>
        private void Fixupfly_Plugin(Plugin previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_RolePlugin.Contains(this))
            {
                previousValue.lanrotec_RolePlugin.Remove(this);
            }
            // There is no else branch: a null plugin leaves PluginId holding the old key.
            if ((this.lanrotec_Plugin != null))
            {
                if ((this.lanrotec_Plugin.lanrotec_RolePlugin.Contains(this) != true))
                {
                    this.lanrotec_Plugin.lanrotec_RolePlugin.Add(this);
                }
                if ((this.PluginId != this.lanrotec_Plugin.Id))
                {
                    this.PluginId = this.lanrotec_Plugin.Id;
                }
            }
        }
    
        /// <summary>
        /// Same steps as Fixupfly_Plugin for the role side, keeping RoleId equal to
        /// lanrotec_Role.Id whenever a role is set.
        /// </summary>
        private void Fixupfly_Role(Role previousValue)
        {
            if ((previousValue != null)
                        && previousValue.lanrotec_RolePlugin.Contains(this))
            {
                previousValue.lanrotec_RolePlugin.Remove(this);
            }
            if ((this.lanrotec_Role != null))
            {
                if ((this.lanrotec_Role.lanrotec_RolePlugin.Contains(this) != true))
                {
                    this.lanrotec_Role.lanrotec_RolePlugin.Add(this);
                }
                if ((this.RoleId != this.lanrotec_Role.Id))
                {
                    this.RoleId = this.lanrotec_Role.Id;
                }
            }
        }

        #endregion
    }

}
