/*
 * Ties a shared file to two Share links and one SpaceFile. fBox_Share is one-to-one: it is matched
 * on Share.FetchCode through this object's Id and sets the share's single fBox_ShareFile back to
 * this object. fBox_Share_1 is also matched on FetchCode, through FetchCode and the share's
 * fBox_ShareFile_1 collection. fBox_SpaceFile is matched on the file's Id through SpaceFileId.
 * Setting a reference updates the other side and copies the key, and setting a key to a value the
 * linked object does not have drops that reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 分享文件。
    /// </summary>
    public class ShareFile
    {
        #region 主属性
    
        private string _id;
        public virtual string Id
        {
            get { return _id; }
            set
            {
                // Id also serves as the key to fBox_Share: a new Id that differs from the share's
                // FetchCode detaches the share, so the Id of a linked share's file equals that
                // share's FetchCode.
                if (_id != value)
                {
                    if (this.fBox_Share != null && this.fBox_Share.FetchCode != value)
                    {
                        this.fBox_Share = null;
                    }
                    _id = value;
                }
            }
        }

        private string _fetchCode;
        public virtual string FetchCode
        {
            get { return _fetchCode; }
            set
            {
                if (_fetchCode != value)
                {
                    if (this.fBox_Share_1 != null && this.fBox_Share_1.FetchCode != value)
                    {
                        this.fBox_Share_1 = null;
                    }
                    _fetchCode = value;
                }
            }
        }

        private string _spaceFileId;
        public virtual string SpaceFileId
        {
            get { return _spaceFileId; }
            set
            {
                if (_spaceFileId != value)
                {
                    if (this.fBox_SpaceFile != null && this.fBox_SpaceFile.Id != value)
                    {
                        this.fBox_SpaceFile = null;
                    }
                    _spaceFileId = value;
                }
            }
        }
    
        #endregion

        #region 导航属性
    
        private Share _fBox_Share;
        public virtual Share fBox_Share
        {
            get
            {
                return _fBox_Share;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_Share, value))
                {
                    var previousValue = _fBox_Share;
                    _fBox_Share = value;
                    FixupfBox_Share(previousValue);
                }
            }
        }
    
        private Share _fBox_Share_1;
        public virtual Share fBox_Share_1
        {
            get
            {
                return _fBox_Share_1;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_Share_1, value))
                {
                    var previousValue = _fBox_Share_1;
                    _fBox_Share_1 = value;
                    FixupfBox_Share_1(previousValue);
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
        /// Moves a single reference rather than a collection entry. The old share's fBox_ShareFile
        /// is cleared only if it still points here, and the new share's is overwritten even when it
        /// held another ShareFile. Id then takes the share's FetchCode; for example, a share with
        /// FetchCode "k7" gives Id "k7".
        /// </summary>
        private void FixupfBox_Share(Share previousValue)
        {
            if (previousValue != null && object.ReferenceEquals(previousValue.fBox_ShareFile, this))
            {
                previousValue.fBox_ShareFile = null;
            }
            if (fBox_Share != null)
            {
                fBox_Share.fBox_ShareFile = this;
                if (Id != fBox_Share.FetchCode)
                {
                    Id = fBox_Share.FetchCode;
                }
            }
        }
    
        /// <summary>
        /// Same steps as the other collection links, keyed on FetchCode. Setting fBox_Share_1 to
        /// null removes this object from the old share's fBox_ShareFile_1 but keeps FetchCode.
        /// </summary>
        private void FixupfBox_Share_1(Share previousValue)
        {
            if (previousValue != null && previousValue.fBox_ShareFile_1.Contains(this))
            {
                previousValue.fBox_ShareFile_1.Remove(this);
            }
            if (fBox_Share_1 != null)
            {
                if (!fBox_Share_1.fBox_ShareFile_1.Contains(this))
                {
                    fBox_Share_1.fBox_ShareFile_1.Add(this);
                }
                if (FetchCode != fBox_Share_1.FetchCode)
                {
                    FetchCode = fBox_Share_1.FetchCode;
                }
            }
        }
    
        /// <summary>
        /// Keeps this object only in the current SpaceFile's fBox_ShareFile collection and copies
        /// that file's Id into SpaceFileId. Clearing the reference leaves SpaceFileId set.
        /// </summary>
        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_ShareFile.Contains(this))
            {
                previousValue.fBox_ShareFile.Remove(this);
            }
            if (fBox_SpaceFile != null)
            {
                if (!fBox_SpaceFile.fBox_ShareFile.Contains(this))
                {
                    fBox_SpaceFile.fBox_ShareFile.Add(this);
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
