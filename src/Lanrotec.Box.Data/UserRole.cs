/*
 * Maps a user-to-role row whose RoleId is kept in step with the lanrotec_Role navigation property.
 * Setting lanrotec_Role runs Fixupfly_Role, which moves this row from the old Role's
 * lanrotec_UserRole collection to the new Role's and copies the Role's Id into RoleId. Setting
 * RoleId to an Id the linked Role does not have clears that link first.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class UserRole
    {

        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string UserId
        {
            get;
            set;
        }
    
        public virtual string RoleId
        {
            get
            {
                return _roleId;
            }
            set
            {
                if (_roleId != value)
                {
                    // Example: the row is linked to Role "r1" and RoleId is set to "r2".
                    // lanrotec_Role is cleared, the fixup removes this row from r1's
                    // lanrotec_UserRole, and RoleId ends as "r2".
                    if (lanrotec_Role != null && lanrotec_Role.Id != value)
                    {
                        lanrotec_Role = null;
                    }
                    _roleId = value;
                }
            }
        }
        private string _roleId;

        #endregion

        #region Navigation Properties
    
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
        private Role _lanrotec_Role;

        #endregion

        #region Association Fixup
    
        private void Fixupfly_Role(Role previousValue)
        {
            // Clearing lanrotec_Role only removes this row from the old Role's list; there is no
            // branch for a null Role, so RoleId keeps its value.
            if (previousValue != null && previousValue.lanrotec_UserRole.Contains(this))
            {
                previousValue.lanrotec_UserRole.Remove(this);
            }
    
            if (lanrotec_Role != null)
            {
                if (!lanrotec_Role.lanrotec_UserRole.Contains(this))
                {
                    lanrotec_Role.lanrotec_UserRole.Add(this);
                }
                if (RoleId != lanrotec_Role.Id)
                {
                    // Goes through the setter; because the Ids are now equal, it does not clear
                    // lanrotec_Role again.
                    RoleId = lanrotec_Role.Id;
                }
            }
        }

        #endregion

    }
}
