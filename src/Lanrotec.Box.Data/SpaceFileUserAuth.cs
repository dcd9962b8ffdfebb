/*
 * Holds a user id and an ACL value for a SpaceFile, and keeps the SpaceFileId key and the
 * fBox_SpaceFile reference in step. Setting the reference moves the row between the files'
 * fBox_SpaceFileUserAuth lists and copies the file's Id into SpaceFileId. Setting a key that
 * differs from the attached file's Id detaches the file but keeps the new key. UserId and ACL are
 * plain values.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class SpaceFileUserAuth
    {
        #region Primitive Properties
    
        public virtual string SpaceFileId
        {
            get { return _spaceFileId; }
            set
            {
                if (_spaceFileId != value)
                {
                    if (fBox_SpaceFile != null && fBox_SpaceFile.Id != value)
                    {
                        fBox_SpaceFile = null;
                    }
                    _spaceFileId = value;
                }
            }
        }
        private string _spaceFileId;
    
        public virtual string UserId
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
    
        /// <summary>
        /// Example: reassigning from file F1 to F2 removes the row from F1's list, adds it to F2's
        /// list if it is missing, and sets SpaceFileId to F2.Id. Assigning null only removes the
        /// row from F1's list.
        /// </summary>
        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_SpaceFileUserAuth.Contains(this))
            {
                previousValue.fBox_SpaceFileUserAuth.Remove(this);
            }
    
            if (fBox_SpaceFile != null)
            {
                if (!fBox_SpaceFile.fBox_SpaceFileUserAuth.Contains(this))
                {
                    fBox_SpaceFile.fBox_SpaceFileUserAuth.Add(this);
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
