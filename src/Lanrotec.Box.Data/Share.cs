/*
 * Holds a share record (fetch code, passwords, times, size, title and flags) and three navigation
 * links to ShareFile and ShareTarget. fBox_ShareFile is a single reference kept in step with that
 * file's fBox_Share. fBox_ShareFile_1 and fBox_ShareTarget are lazily built FixupCollections whose
 * handlers write this share into added items and clear it from removed ones that still point here.
 * The two ShareFile links are separate: the single reference pairs with fBox_Share and the list
 * pairs with fBox_Share_1. No key property is synced here.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class Share
    {
        #region Primitive Properties
    
        public virtual string FetchCode
        {
            get;
            set;
        }
    
        public virtual string ShareUserId
        {
            get;
            set;
        }
    
        public virtual string FetchPassword
        {
            get;
            set;
        }
    
        public virtual System.DateTime Time
        {
            get;
            set;
        }
    
        /// <summary>
        /// EndTime is nullable, unlike Time, and no code here compares the two or checks expiry.
        /// </summary>
        public virtual Nullable<System.DateTime> EndTime
        {
            get;
            set;
        }
    
        public virtual bool IsPublic
        {
            get;
            set;
        }
    
        public virtual long Size
        {
            get;
            set;
        }
    
        public virtual string Title
        {
            get;
            set;
        }
    
        public virtual string Summary
        {
            get;
            set;
        }
    
        public virtual int Status
        {
            get;
            set;
        }
    
        public virtual string ArticleId
        {
            get;
            set;
        }
    
        public virtual string UploadPassword
        {
            get;
            set;
        }
    
        public virtual int Power
        {
            get;
            set;
        }

        /// <summary>
        /// 访问分享需要登录
        /// </summary>
        public virtual bool NeedLogin
        {
            get;
            set;
        }

        #endregion
        #region Navigation Properties
    
        public virtual ShareFile fBox_ShareFile
        {
            get { return _fBox_ShareFile; }
            set
            {
                if (!ReferenceEquals(_fBox_ShareFile, value))
                {
                    var previousValue = _fBox_ShareFile;
                    _fBox_ShareFile = value;
                    FixupfBox_ShareFile(previousValue);
                }
            }
        }
        private ShareFile _fBox_ShareFile;
    
        public virtual ICollection<ShareFile> fBox_ShareFile_1
        {
            get
            {
                if (_fBox_ShareFile_1 == null)
                {
                    var newCollection = new FixupCollection<ShareFile>();
                    newCollection.CollectionChanged += FixupfBox_ShareFile_1;
                    _fBox_ShareFile_1 = newCollection;
                }
                return _fBox_ShareFile_1;
            }
            // The handler follows the list only if it is a FixupCollection, and items already in
            // an assigned list are left as they are.
            set
            {
                if (!ReferenceEquals(_fBox_ShareFile_1, value))
                {
                    var previousValue = _fBox_ShareFile_1 as FixupCollection<ShareFile>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_ShareFile_1;
                    }
                    _fBox_ShareFile_1 = value;
                    var newValue = value as FixupCollection<ShareFile>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_ShareFile_1;
                    }
                }
            }
        }
        private ICollection<ShareFile> _fBox_ShareFile_1;
    
        /// <summary>
        /// Uses the same lazy creation and handler wiring as fBox_ShareFile_1, using
        /// FixupfBox_ShareTarget.
        /// </summary>
        public virtual ICollection<ShareTarget> fBox_ShareTarget
        {
            get
            {
                if (_fBox_ShareTarget == null)
                {
                    var newCollection = new FixupCollection<ShareTarget>();
                    newCollection.CollectionChanged += FixupfBox_ShareTarget;
                    _fBox_ShareTarget = newCollection;
                }
                return _fBox_ShareTarget;
            }
            set
            {
                if (!ReferenceEquals(_fBox_ShareTarget, value))
                {
                    var previousValue = _fBox_ShareTarget as FixupCollection<ShareTarget>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_ShareTarget;
                    }
                    _fBox_ShareTarget = value;
                    var newValue = value as FixupCollection<ShareTarget>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_ShareTarget;
                    }
                }
            }
        }
        private ICollection<ShareTarget> _fBox_ShareTarget;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// One-to-one fixup with no key. The previous file loses its fBox_Share only if that still
        /// points at this share, and the new file is pointed here. Example: replacing file F1 with
        /// F2 sets F1.fBox_Share to null and F2.fBox_Share to this share. Any share F2 pointed at
        /// before is not updated here.
        /// </summary>
        private void FixupfBox_ShareFile(ShareFile previousValue)
        {
            if (previousValue != null && ReferenceEquals(previousValue.fBox_Share, this))
            {
                previousValue.fBox_Share = null;
            }
    
            if (fBox_ShareFile != null)
            {
                // Assigned without a Contains or equality check, because the other end is a single
                // reference rather than a list.
                fBox_ShareFile.fBox_Share = this;
            }
        }
    
        /// <summary>
        /// Works on fBox_Share_1, not fBox_Share, so adding a file here does not change the
        /// one-to-one link above.
        /// </summary>
        private void FixupfBox_ShareFile_1(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ShareFile item in e.NewItems)
                {
                    item.fBox_Share_1 = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (ShareFile item in e.OldItems)
                {
                    // A file already taken over by another share keeps that share when it is
                    // removed from this list.
                    if (ReferenceEquals(item.fBox_Share_1, this))
                    {
                        item.fBox_Share_1 = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// ShareTarget items are linked through their fBox_Share by the same add-then-release rule.
        /// </summary>
        private void FixupfBox_ShareTarget(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ShareTarget item in e.NewItems)
                {
                    item.fBox_Share = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (ShareTarget item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_Share, this))
                    {
                        item.fBox_Share = null;
                    }
                }
            }
        }

        #endregion

    }
}
