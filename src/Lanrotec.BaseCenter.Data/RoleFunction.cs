/*
 * Links a role to a function through the keys RoleId and FunctionId and the matching references
 * lanrotec_Role and lanrotec_Function. Setting a reference runs its Fixupfly_ method, which moves
 * this link from the old object's lanrotec_RoleFunction collection into the new one's and copies
 * the object's Id into the key. Setting a key to a different Id drops a loaded reference that no
 * longer matches, so after these setters run a key and a loaded reference agree. Clearing a
 * reference leaves the key as it was.
 */
namespace Lanrotec.BaseCenter.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public class RoleFunction
    {
        private string _roleId;
        private string _functionId;
        private Function _lanrotec_Function;
        private Role _lanrotec_Role;
    
        public virtual string Id { get; set; }
        public virtual string RoleId
        {
            get { return _roleId; }
            set
            {
                if (_roleId != value)
                {
                    if (lanrotec_Role != null && lanrotec_Role.Id != value)
                    {
                        // Dropping the role removes this link from that role's lanrotec_RoleFunction.
                        // Fixupfly_Role changes no key on null, so the new key survives.
                        lanrotec_Role = null;
                    }
                    _roleId = value;
                }
            }
        }
        /// <summary>
        /// Example: with lanrotec_Function.Id "f1", setting FunctionId to "f2" drops the function
        /// and stores "f2"; assigning the key it already holds does nothing.
        /// </summary>
        public virtual string FunctionId
        {
            get { return _functionId; }
            set
            {
                if (_functionId != value)
                {
                    if (lanrotec_Function != null && lanrotec_Function.Id != value)
                    {
                        lanrotec_Function = null;
                    }
                    _functionId = value;
                }
            }
        }
    
        public virtual Function lanrotec_Function
        {
            get { return _lanrotec_Function; }
            set
            {
                if (!ReferenceEquals(_lanrotec_Function, value))
                {
                    var previousValue = _lanrotec_Function;
                    // Stored before the fixup, so the fixup and anything it calls read the new
                    // reference.
                    _lanrotec_Function = value;
                    Fixupfly_Function(previousValue);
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
        /// The link is taken out of the previous function's lanrotec_RoleFunction before it is put
        /// into the new one's. With a null new value nothing else changes and FunctionId is kept.
        /// </summary>
        private void Fixupfly_Function(Function previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_RoleFunction.Contains(this))
            {
                previousValue.lanrotec_RoleFunction.Remove(this);
            }
    
            if (lanrotec_Function != null)
            {
                if (!lanrotec_Function.lanrotec_RoleFunction.Contains(this))
                {
                    lanrotec_Function.lanrotec_RoleFunction.Add(this);
                }
                // Comparing first avoids running the FunctionId setter when the key already
                // matches; when it differs, the setter keeps the reference because its Id now
                // equals the key.
                if (FunctionId != lanrotec_Function.Id)
                {
                    FunctionId = lanrotec_Function.Id;
                }
            }
        }
    
        private void Fixupfly_Role(Role previousValue)
        {
            if (previousValue != null && previousValue.lanrotec_RoleFunction.Contains(this))
            {
                previousValue.lanrotec_RoleFunction.Remove(this);
            }
    
            if (lanrotec_Role != null)
            {
                if (!lanrotec_Role.lanrotec_RoleFunction.Contains(this))
                {
                    lanrotec_Role.lanrotec_RoleFunction.Add(this);
                }
                if (RoleId != lanrotec_Role.Id)
                {
                    RoleId = lanrotec_Role.Id;
                }
            }
        }
    }
}
