/*
 * Keeps a role-function link row consistent from both of its ends. Each key setter detaches the
 * matching reference when the key stops matching it. Each reference setter runs a fixup that moves
 * the row between the parents' lanrotec_RoleFunction lists and copies the parent's Id into the
 * key. Because Role and Function run their own handlers on those lists, adding the row to either
 * parent's list and assigning the reference here reach the same state.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// Join row that grants a role one function. Both ends are kept in step with
    /// Role.lanrotec_RoleFunction and Function.lanrotec_RoleFunction.
    /// </summary>
    public class RoleFunction
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string RoleId
        {
            get { return _roleId; }
            set
            {
                if (_roleId != value)
                {
                    // Example: with role R (Id "r") attached, setting RoleId to "x" sets
                    // lanrotec_Role to null, which removes the row from R's list. RoleId ends as
                    // "x" and is not cleared, since this class has no guard flag like Role's.
                    if (lanrotec_Role != null && lanrotec_Role.Id != value)
                    {
                        lanrotec_Role = null;
                    }
                    _roleId = value;
                }
            }
        }
        private string _roleId;
    
        public virtual string FunctionId
        {
            get { return _functionId; }
            set
            {
                if (_functionId != value)
                {
                    // The function end follows the same rule: only a key that differs from the
                    // attached function's Id detaches it.
                    if (lanrotec_Function != null && lanrotec_Function.Id != value)
                    {
                        lanrotec_Function = null;
                    }
                    _functionId = value;
                }
            }
        }
        private string _functionId;

        #endregion

        #region Navigation Properties
    
        public virtual Function lanrotec_Function
        {
            get { return _lanrotec_Function; }
            set
            {
                if (!ReferenceEquals(_lanrotec_Function, value))
                {
                    var previousValue = _lanrotec_Function;
                    _lanrotec_Function = value;
                    Fixupfly_Function(previousValue);
                }
            }
        }
        private Function _lanrotec_Function;
    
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
        private Role _lanrotec_Role;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// The Contains check matters when the row was first added through
        /// Function.lanrotec_RoleFunction. That list's handler sets this reference while the row is
        /// already present, so the row is not added twice.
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
                // Copying the Id runs the RoleId setter, which sees the role already matching and
                // keeps the reference.
                if (RoleId != lanrotec_Role.Id)
                {
                    RoleId = lanrotec_Role.Id;
                }
            }
        }

        #endregion

    }
}
