/*
 * Links an organization to a Space and keeps the link consistent from both sides. Setting
 * fBox_Space adds this object to the space's fBox_OrgSpace and copies the space's Id into SpaceId.
 * Setting SpaceId to a different Id drops an fBox_Space whose Id no longer matches. Clearing
 * fBox_Space removes this object from the old space's collection but leaves SpaceId unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 组织磁盘配额。
    /// </summary>
    public class OrgSpace
    {
        #region 主属性

        public virtual string OrgId
        {
            get;
            set;
        }

        private string _spaceId;
        public virtual string SpaceId
        {
            get { return _spaceId; }
            set
            {
                // An equal key changes nothing. A different key first drops the space reference,
                // unless that space's Id already equals the new key.
                if (_spaceId != value)
                {
                    if (this.fBox_Space != null && this.fBox_Space.Id != value)
                    {
                        this.fBox_Space = null;
                    }
                    _spaceId = value;
                }
            }
        }

        #endregion

        #region 导航属性

        private Space _fBox_Space;
        public virtual Space fBox_Space
        {
            get
            {
                return _fBox_Space;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_Space, value))
                {
                    var previousValue = _fBox_Space;
                    _fBox_Space = value;
                    FixupfBox_Space(previousValue);
                }
            }
        }

        #endregion

        #region 关联修正

        /// <summary>
        /// The Contains check keeps this object listed once. If the collection reports the Add,
        /// Space's handler sets fBox_Space back to this object, and the setter ignores that as the
        /// same reference.
        /// </summary>
        private void FixupfBox_Space(Space previousValue)
        {
            if (previousValue != null && previousValue.fBox_OrgSpace.Contains(this))
            {
                previousValue.fBox_OrgSpace.Remove(this);
            }
            if (fBox_Space != null)
            {
                if (!fBox_Space.fBox_OrgSpace.Contains(this))
                {
                    fBox_Space.fBox_OrgSpace.Add(this);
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
