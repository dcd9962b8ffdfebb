/*
 * Holds an ACL value for a RoleId on one SpaceFile and keeps the SpaceFileId key and
 * fBox_SpaceFile reference in step. It also lists this entry in that SpaceFile's
 * fBox_SpaceFileRoleAuth collection. RoleId and ACL are plain values with no linked reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Lanrotec.Box.Data
{
    public class SpaceFileRoleAuth
    {
        #region Primitive Properties
    
        public virtual string SpaceFileId
        {
            get { return _spaceFileId; }
            set
            {
                if (_spaceFileId != value)
                {
                    // A key that differs from the attached SpaceFile's Id drops the reference
                    // before storing the new key. A key equal to it, as written by the fixup,
                    // keeps the reference.
                    if (fBox_SpaceFile != null && fBox_SpaceFile.Id != value)
                    {
                        fBox_SpaceFile = null;
                    }
                    _spaceFileId = value;
                }
            }
        }
        private string _spaceFileId;
    
        public virtual string RoleId
        {
            get;
            set;
        }
    
        public virtual int ACL
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual SpaceFile fBox_SpaceFile
        {
            get { return _fBox_SpaceFile; }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFile, value))
                {
                    var previousValue = _fBox_SpaceFile;
                    _fBox_SpaceFile = value;
                    FixupfBox_SpaceFile(previousValue);
                }
            }
        }
        private SpaceFile _fBox_SpaceFile;

        #endregion

        #region Association Fixup
    
        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            // Assigning a SpaceFile with Id "S2" removes this entry from the old file's list, adds
            // it once to S2's list, and sets SpaceFileId to "S2". Clearing the reference only
            // removes it from the old list, and SpaceFileId keeps its old value.
            if (previousValue != null && previousValue.fBox_SpaceFileRoleAuth.Contains(this))
            {
                previousValue.fBox_SpaceFileRoleAuth.Remove(this);
            }
    
            if (fBox_SpaceFile != null)
            {
                if (!fBox_SpaceFile.fBox_SpaceFileRoleAuth.Contains(this))
                {
                    fBox_SpaceFile.fBox_SpaceFileRoleAuth.Add(this);
                }
                if (SpaceFileId != fBox_SpaceFile.Id)
                {
                    SpaceFileId = fBox_SpaceFile.Id;
                }
            }
        }

        #endregion
    }
}
