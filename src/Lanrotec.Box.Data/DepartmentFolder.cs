/*
 * Keeps a department folder and its space file pointing at each other: setting the fBox_SpaceFile
 * reference adds this folder to the new file's fBox_DepartmentFolder collection, removes it from
 * the old file's collection, and copies the file's Id into FolderId.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace Lanrotec.Box.Data
{
    public class DepartmentFolder
    {
        public virtual string DepartmentId { get; set; }
        private string _folderId;
        public virtual string FolderId
        {
            get { return _folderId; }
            set
            {
                if (_folderId != value)
                {
                    // A new key that no longer matches the linked file clears the reference, which
                    // also removes this folder from that file's collection.
                    if (fBox_SpaceFile != null && fBox_SpaceFile.Id != value)
                    {
                        fBox_SpaceFile = null;
                    }
                    _folderId = value;
                }
            }
        }
        public virtual long MaxSize { get; set; }


        private SpaceFile _fBox_SpaceFile;
        public virtual SpaceFile fBox_SpaceFile
        {
            get { return _fBox_SpaceFile; }
            set
            {
                // Reference comparison means reassigning the same instance skips the fixup.
                if (!ReferenceEquals(_fBox_SpaceFile, value))
                {
                    var previousValue = _fBox_SpaceFile;
                    _fBox_SpaceFile = value;
                    FixupfBox_SpaceFile(previousValue);
                }
            }
        }
        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_DepartmentFolder.Contains(this))
            {
                previousValue.fBox_DepartmentFolder.Remove(this);
            }

            if (fBox_SpaceFile != null)
            {
                // The Contains check keeps repeated assignments from adding duplicates.
                if (!fBox_SpaceFile.fBox_DepartmentFolder.Contains(this))
                {
                    fBox_SpaceFile.fBox_DepartmentFolder.Add(this);
                }
                // The key is written only when it differs, and then it equals the file's Id, so
                // the FolderId setter keeps the reference.
                if (FolderId != fBox_SpaceFile.Id)
                {
                    FolderId = fBox_SpaceFile.Id;
                }
            }
        }
    }
}
