/*
 * Joins a user to a role, holding both keys and both references. The reference setters store the
 * new object first and then run a Fixupfly_ method that takes this link out of the previous
 * object's lanrotec_UserRole, adds it to the new one's and copies that object's Id into UserId or
 * RoleId. The key setters go the other way and drop a loaded reference whose Id no longer equals
 * the new key. Clearing a reference leaves its key in place.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public class UserRole
    {
        private string _userId;
        private string _roleId;
        private Role _lanrotec_Role;
        private User _lanrotec_User;
    
        public virtual string Id { get; set; }
        public virtual string UserId
        {
            get { return _userId; }
            set
            {
                if (_userId != value)
                {
                    // Changing UserId to another Id detaches the loaded user, which removes this
                    // link from that user's lanrotec_UserRole.
                    if (lanrotec_User != null && lanrotec_User.Id != value)
                    {
                        lanrotec_User = null;
                    }
                    _userId = value;
                }
            }
        }
        /// <summary>
        /// Example: with lanrotec_Role.Id "r1" and RoleId "r1", setting "r2" detaches the role and
        /// stores "r2"; setting null also detaches it, since "r1" differs from null, and leaves
        /// RoleId null.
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
        public virtual User lanrotec_User
        {
            get { return _lanrotec_User; }
            set
            {
                if (!ReferenceEquals(_lanrotec_User, value))
                {
                    var previousValue = _lanrotec_User;
                    // Written before Fixupfly_User runs, because the fixup reads lanrotec_User to
                    // find the new user.
                    _lanrotec_User = value;
                    Fixupfly_User(previousValue);
                }
            }
        }
    
        /// <summary>
        /// Adding to the new role's lanrotec_UserRole re-enters through Role's handler. That handler
        /// assigns the same lanrotec_Role, which does nothing.
        /// </summary>
        private void Fixupfly_Role(Role previousValue)
        {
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
                // The RoleId setter compares the value with lanrotec_Role.Id, which is that same
                // Id, so the role just assigned stays attached.
                if (RoleId != lanrotec_Role.Id)
                {
                    RoleId = lanrotec_Role.Id;
                }
            }
        }
    
        /// <summary>
        /// Mirror of Fixupfly_Role for the user side; with a null new user it only removes this
        /// link from the previous user's lanrotec_UserRole.
        /// </summary>
        private void Fixupfly_User(User previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_UserRole.Contains(this))
            {
                previousValue.lanrotec_UserRole.Remove(this);
            }
    
            if (lanrotec_User != null)
            {
                if (!lanrotec_User.lanrotec_UserRole.Contains(this))
                {
                    lanrotec_User.lanrotec_UserRole.Add(this);
                }
                // UserId is copied from the reference only when it differs, so assigning the
                // matching key never clears lanrotec_User.
                if (UserId != lanrotec_User.Id)
                {
                    UserId = lanrotec_User.Id;
                }
            }
        }
    }
}
