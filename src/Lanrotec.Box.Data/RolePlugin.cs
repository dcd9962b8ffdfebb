/*
 * Joins a role to a plugin through two references, each mirrored by a key: RoleId with
 * lanrotec_Role and PluginId with lanrotec_Plugin. Setting a reference moves this object between
 * the lanrotec_RolePlugin collections of the old and new Role or Plugin and copies the new Id into
 * the key. Setting a key to a different Id drops a reference whose Id no longer matches. The two
 * sides are handled independently, and clearing a reference leaves its key as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 角色插件。
    /// </summary>
    public class RolePlugin
    {
        #region 主属性

        public virtual string Id
        {
            get;
            set;
        }

        private string _roleId;
        public virtual string RoleId
        {
            get { return _roleId; }
            set
            {
                // Example: lanrotec_Role has Id "r1" and RoleId is set to "r2". The reference is
                // cleared, which removes this object from r1's collection, and then "r2" is
                // stored. Setting "r1" while linked to r1 changes nothing.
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

        private string _pluginId;
        public virtual string PluginId
        {
            get { return _pluginId; }
            set
            {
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

        #endregion

        #region 导航属性

        private Plugin _lanrotec_Plugin;
        public virtual Plugin lanrotec_Plugin
        {
            get
            {
                return _lanrotec_Plugin;
            }
            set
            {
                if (!object.ReferenceEquals(_lanrotec_Plugin, value))
                {
                    var previousValue = _lanrotec_Plugin;
                    _lanrotec_Plugin = value;
                    Fixupfly_Plugin(previousValue);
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
                if (!object.ReferenceEquals(_lanrotec_Role, value))
                {
                    var previousValue = _lanrotec_Role;
                    _lanrotec_Role = value;
                    Fixupfly_Role(previousValue);
                }
            }
        }

        #endregion

        #region 关联修正

        /// <summary>
        /// Called after the field is set. Removal from the old plugin and the Contains check before
        /// Add keep this object only in the current plugin's collection. The key is copied through
        /// PluginId, whose setter keeps the reference because the Ids now match.
        /// </summary>
        private void Fixupfly_Plugin(Plugin previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_RolePlugin.Contains(this))
            {
                previousValue.lanrotec_RolePlugin.Remove(this);
            }
            if (lanrotec_Plugin != null)
            {
                if (!lanrotec_Plugin.lanrotec_RolePlugin.Contains(this))
                {
                    lanrotec_Plugin.lanrotec_RolePlugin.Add(this);
                }
                if (PluginId != lanrotec_Plugin.Id)
                {
                    PluginId = lanrotec_Plugin.Id;
                }
            }
        }

        private void Fixupfly_Role(Role previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_RolePlugin.Contains(this))
            {
                previousValue.lanrotec_RolePlugin.Remove(this);
            }
            if (lanrotec_Role != null)
            {
                if (!lanrotec_Role.lanrotec_RolePlugin.Contains(this))
                {
                    lanrotec_Role.lanrotec_RolePlugin.Add(this);
                }
                if (RoleId != lanrotec_Role.Id)
                {
                    RoleId = lanrotec_Role.Id;
                }
            }
        }

        #endregion
    }
}
