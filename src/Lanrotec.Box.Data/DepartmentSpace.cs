/*
 * Records which space a department is tied to, keeping the SpaceId key, the fBox_Space reference
 * and that space's fBox_DepartmentSpace collection in step. Assigning the reference moves this
 * entry between collections and copies the id, while assigning a different id drops a reference
 * that no longer matches.
 */
namespace Lanrotec.Box.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public class DepartmentSpace
    {
        private string _spaceId;
        private Space _fBox_Space;
    
        public virtual string DepartmentId { get; set; }
        public virtual string SpaceId
        {
            get { return _spaceId; }
            set
            {
                if (_spaceId != value)
                {
                    // Only a mismatching reference is cleared, and the fixup then removes this
                    // entry from that space's collection.
                    if (fBox_Space != null && fBox_Space.Id != value)
                    {
                        fBox_Space = null;
                    }
                    _spaceId = value;
                }
            }
        }
    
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

        private void FixupfBox_Space(Space previousValue)
        {
            if (previousValue != null && previousValue.fBox_DepartmentSpace.Contains(this))
            {
                previousValue.fBox_DepartmentSpace.Remove(this);
            }

            if (fBox_Space != null)
            {
                if (!fBox_Space.fBox_DepartmentSpace.Contains(this))
                {
                    fBox_Space.fBox_DepartmentSpace.Add(this);
                }
                // The SpaceId setter then sees a matching reference, so it keeps fBox_Space rather
                // than clearing it.
                if (SpaceId != fBox_Space.Id)
                {
                    SpaceId = fBox_Space.Id;
                }
            }
        }
    }
}
