/*
 * Links an attachment to a Work and to a SpaceFile, each through a reference and a mirrored key:
 * WorkId with fBox_Work and FileId with fBox_SpaceFile. Setting a reference removes this object
 * from the old owner's fBox_WorkAttachment collection, adds it to the new owner's if it is missing
 * and copies the owner's Id into the key. Setting a key to a different Id drops a reference whose
 * Id no longer matches. Clearing a reference leaves the key as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 工作附件。
    /// </summary>
    public class WorkAttachment
    {
        #region 主属性
    
        public virtual string Id
        {
            get;
            set;
        }

        private string _workId;
        public virtual string WorkId
        {
            get { return _workId; }
            set
            {
                // A new WorkId that differs from the linked Work's Id clears fBox_Work first,
                // which removes this object from that Work's collection before the new key is
                // stored.
                if (_workId != value)
                {
                    if (this.fBox_Work != null && this.fBox_Work.Id != value)
                    {
                        this.fBox_Work = null;
                    }
                    _workId = value;
                }
            }
        }

        private string _fileId;
        public virtual string FileId
        {
            get { return _fileId; }
            set
            {
                if (_fileId != value)
                {
                    if (this.fBox_SpaceFile != null && this.fBox_SpaceFile.Id != value)
                    {
                        this.fBox_SpaceFile = null;
                    }
                    _fileId = value;
                }
            }
        }
    
        public virtual string Name
        {
            get;
            set;
        }
    
        #endregion

        #region 导航属性
    
        private Work _fBox_Work;
        public virtual Work fBox_Work
        {
            get
            {
                return _fBox_Work;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_Work, value))
                {
                    var previousValue = _fBox_Work;
                    _fBox_Work = value;
                    FixupfBox_Work(previousValue);
                }
            }
        }
    
        private SpaceFile _fBox_SpaceFile;
        public virtual SpaceFile fBox_SpaceFile
        {
            get
            {
                return _fBox_SpaceFile;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_SpaceFile, value))
                {
                    var previousValue = _fBox_SpaceFile;
                    _fBox_SpaceFile = value;
                    FixupfBox_SpaceFile(previousValue);
                }
            }
        }

        #endregion

        #region 关联修正

        /// <summary>
        /// Example: moving from work W1 to W2 removes this object from W1.fBox_WorkAttachment, adds
        /// it to W2's collection and sets WorkId to W2's Id. The WorkId setter then keeps fBox_Work
        /// because the Ids match.
        /// </summary>
        private void FixupfBox_Work(Work previousValue)
        {
            if (previousValue != null && previousValue.fBox_WorkAttachment.Contains(this))
            {
                previousValue.fBox_WorkAttachment.Remove(this);
            }
            if (fBox_Work != null)
            {
                if (!fBox_Work.fBox_WorkAttachment.Contains(this))
                {
                    fBox_Work.fBox_WorkAttachment.Add(this);
                }
                if (WorkId != fBox_Work.Id)
                {
                    WorkId = fBox_Work.Id;
                }
            }
        }
    
        /// <summary>
        /// Same steps for the file link, with FileId taking the SpaceFile's Id.
        /// </summary>
        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_WorkAttachment.Contains(this))
            {
                previousValue.fBox_WorkAttachment.Remove(this);
            }
            if (fBox_SpaceFile != null)
            {
                if (!fBox_SpaceFile.fBox_WorkAttachment.Contains(this))
                {
                    fBox_SpaceFile.fBox_WorkAttachment.Add(this);
                }
                if (FileId != fBox_SpaceFile.Id)
                {
                    FileId = fBox_SpaceFile.Id;
                }
            }
        }

        #endregion
    }
}
