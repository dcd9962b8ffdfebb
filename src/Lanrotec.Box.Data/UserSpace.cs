/*
 * Links a user id to a Space and keeps the SpaceId key and the fBox_Space reference in step.
 * Setting the reference moves the row between the spaces' fBox_UserSpace lists and copies the
 * space's Id into SpaceId. UserId is a bare string with no link logic.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class UserSpace
    {
        #region Primitive Properties
    
        public virtual string UserId
        {
            get;
            set;
        }
    
        public virtual string SpaceId
        {
            get { return _spaceId; }
            set
            {
                if (_spaceId != value)
                {
                    // A key that differs from the attached space's Id detaches the space, which
                    // takes the row out of that space's fBox_UserSpace list. The key itself keeps
                    // the new value.
                    if (fBox_Space != null && fBox_Space.Id != value)
                    {
                        fBox_Space = null;
                    }
                    _spaceId = value;
                }
            }
        }
        private string _spaceId;

        #endregion

        #region Navigation Properties
    
        public virtual Space fBox_Space
        {
            get { return _fBox_Space; }
            set
            {
                if (!ReferenceEquals(_fBox_Space, value))
                {
                    var previousValue = _fBox_Space;
                    _fBox_Space = value;
                    FixupfBox_Space(previousValue);
                }
            }
        }
        private Space _fBox_Space;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Adds the row to the new space's list only if it is absent, so a row already in that list
        /// is not added a second time.
        /// </summary>
        private void FixupfBox_Space(Space previousValue)
        {
            if (previousValue != null && previousValue.fBox_UserSpace.Contains(this))
            {
                previousValue.fBox_UserSpace.Remove(this);
            }
    
            if (fBox_Space != null)
            {
                if (!fBox_Space.fBox_UserSpace.Contains(this))
                {
                    fBox_Space.fBox_UserSpace.Add(this);
                }
                if (SpaceId != fBox_Space.Id)
                {
                    SpaceId = fBox_Space.Id;
                }
            }
        }

        #endregion

    }
}
