/*
 * Holds a Size and a Used figure and owns four collections of items linked to it: UserSpace,
 * OrgSpace, SpaceFile and DepartmentSpace. Each collection is created lazily as a FixupCollection.
 * Its CollectionChanged handler points added items at this Space through their fBox_Space and
 * clears that reference on removed items that still point here. RootDirId derives a folder Id from
 * this Id.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lanrotec.Box.Data
{
    /// <summary>
    /// 磁盘配额。
    /// </summary>
    public class Space
    {
        #region 主属性
        /// <summary>
        /// 磁盘Id，全局唯一
        /// </summary>
        /// <remarks>
        /// 对应文件夹Id以d0****开始。用d4开头的GUID构造
        /// </remarks>
        public virtual string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Size and Used are plain longs; nothing here checks that Used stays within Size or stays
        /// above zero.
        /// </summary>
        public virtual long Size
        {
            get;
            set;
        }

        public virtual long Used
        {
            get;
            set;
        }

        public virtual bool Initialized
        {
            get;
            set;
        }

        #endregion

        #region 导航属性

        private ICollection<UserSpace> _fBox_UserSpace;
        /// <summary>
        /// The getter creates the collection on first access and subscribes the handler. The setter
        /// moves the subscription when the collection is replaced, and a value that is not a
        /// FixupCollection gets no handler.
        /// </summary>
        public virtual ICollection<UserSpace> fBox_UserSpace
        {
            get
            {
                if (_fBox_UserSpace == null)
                {
                    var newCollection = new FixupCollection<UserSpace>();
                    newCollection.CollectionChanged += FixupfBox_UserSpace;
                    _fBox_UserSpace = newCollection;
                }
                return _fBox_UserSpace;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_UserSpace, value))
                {
                    var previousValue = _fBox_UserSpace as FixupCollection<UserSpace>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_UserSpace;
                    }
                    _fBox_UserSpace = value;
                    var newValue = value as FixupCollection<UserSpace>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_UserSpace;
                    }
                }
            }
        }
    
        private ICollection<OrgSpace> _fBox_OrgSpace;
        public virtual ICollection<OrgSpace> fBox_OrgSpace
        {
            get
            {
                if (_fBox_OrgSpace == null)
                {
                    var newCollection = new FixupCollection<OrgSpace>();
                    newCollection.CollectionChanged += FixupfBox_OrgSpace;
                    _fBox_OrgSpace = newCollection;
                }
                return _fBox_OrgSpace;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_OrgSpace, value))
                {
                    var previousValue = _fBox_OrgSpace as FixupCollection<OrgSpace>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_OrgSpace;
                    }
                    _fBox_OrgSpace = value;
                    var newValue = value as FixupCollection<OrgSpace>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_OrgSpace;
                    }
                }
            }
        }
    
        /// <summary>
        /// Backing field of fBox_SpaceFile below; it stays null until that getter first runs.
        /// </summary>
        private ICollection<SpaceFile> _fBox_SpaceFile;

        /// <summary>
        /// Same lazy creation and handler wiring as fBox_UserSpace, for DepartmentSpace items.
        /// </summary>
        public virtual ICollection<DepartmentSpace> fBox_DepartmentSpace
        {
            get
            {
                if (_fBox_DepartmentSpace == null)
                {
                    var newCollection = new FixupCollection<DepartmentSpace>();
                    newCollection.CollectionChanged += FixupfBox_DepartmentSpace;
                    _fBox_DepartmentSpace = newCollection;
                }
                return _fBox_DepartmentSpace;
            }
            set
            {
                if (!ReferenceEquals(_fBox_DepartmentSpace, value))
                {
                    var previousValue = _fBox_DepartmentSpace as FixupCollection<DepartmentSpace>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_DepartmentSpace;
                    }
                    _fBox_DepartmentSpace = value;
                    var newValue = value as FixupCollection<DepartmentSpace>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_DepartmentSpace;
                    }
                }
            }
        }
        /// <summary>
        /// Backing field of fBox_DepartmentSpace above; C# lets the property use it before this
        /// declaration.
        /// </summary>
        private ICollection<DepartmentSpace> _fBox_DepartmentSpace;
        public virtual ICollection<SpaceFile> fBox_SpaceFile
        {
            get
            {
                if (_fBox_SpaceFile == null)
                {
                    var newCollection = new FixupCollection<SpaceFile>();
                    newCollection.CollectionChanged += FixupfBox_SpaceFile;
                    _fBox_SpaceFile = newCollection;
                }
                return _fBox_SpaceFile;
            }
            set
            {
                if (!object.ReferenceEquals(_fBox_SpaceFile, value))
                {
                    var previousValue = _fBox_SpaceFile as FixupCollection<SpaceFile>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_SpaceFile;
                    }
                    _fBox_SpaceFile = value;
                    var newValue = value as FixupCollection<SpaceFile>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_SpaceFile;
                    }
                }
            }
        }

        #endregion
        #region 自定义属性
        /// <summary>
        /// Replaces the first two characters of Id with "d0" and keeps the rest, so Id "d4ab12"
        /// gives "d0ab12". Id must be non-null and at least two characters long, or the call
        /// throws; a two-character Id gives just "d0". The property has no setter and is computed
        /// on each read.
        /// </summary>
        public string RootDirId
        {
            get
            {
                return "d0" + this.Id.Substring(2);
            }
        }

        #endregion

        #region 关联修正

        /// <summary>
        /// Each added item has its fBox_Space set to this Space. Each removed item has it cleared
        /// only if it still references this Space, so an item already moved to another Space keeps
        /// that link.
        /// </summary>
        private void FixupfBox_UserSpace(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (UserSpace item in e.NewItems)
                {
                    item.fBox_Space = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (UserSpace item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.fBox_Space, this))
                    {
                        item.fBox_Space = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// For OrgSpace, setting fBox_Space runs its FixupfBox_Space, which finds the item already
        /// in this collection, skips the Add and copies this Id into SpaceId; for example, Id
        /// "d4ab12" gives SpaceId "d4ab12".
        /// </summary>
        private void FixupfBox_OrgSpace(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (OrgSpace item in e.NewItems)
                {
                    item.fBox_Space = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (OrgSpace item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.fBox_Space, this))
                    {
                        item.fBox_Space = null;
                    }
                }
            }
        }
    
        /// <summary>
        /// Same pattern for SpaceFile items.
        /// </summary>
        private void FixupfBox_SpaceFile(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (SpaceFile item in e.NewItems)
                {
                    item.fBox_Space = this;
                }
            }
            if (e.OldItems != null)
            {
                foreach (SpaceFile item in e.OldItems)
                {
                    if (object.ReferenceEquals(item.fBox_Space, this))
                    {
                        item.fBox_Space = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for DepartmentSpace items. Entries are not checked for null, so a null item
        /// in NewItems or OldItems throws when its fBox_Space is accessed.
        /// </summary>
        private void FixupfBox_DepartmentSpace(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DepartmentSpace item in e.NewItems)
                {
                    item.fBox_Space = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (DepartmentSpace item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_Space, this))
                    {
                        item.fBox_Space = null;
                    }
                }
            }
        }

        #endregion
    }
}
