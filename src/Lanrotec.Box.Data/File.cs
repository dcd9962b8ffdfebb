/*
 * Holds one stored file's record and keeps its links to a Store and to SpaceFile entries
 * consistent from both sides. The StoreId key and the fBox_Store reference correct each other, so
 * changing one updates or drops the other. The fBox_SpaceFile collection is watched through its
 * CollectionChanged event, so adding or removing a SpaceFile rewrites that item's fBox_File
 * back-reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
namespace Lanrotec.Box.Data
{
    public class File
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string UserId
        {
            get;
            set;
        }
    
        public virtual string StoreId
        {
            get { return _storeId; }
            set
            {
                if (_storeId != value)
                {
                    // A new key that no longer matches the attached Store drops the reference. For
                    // example, if fBox_Store.Id is "A" and StoreId is set to "B", fBox_Store
                    // becomes null and then _storeId becomes "B". When the fixup writes the
                    // store's own Id here, the ids match and the reference stays.
                    if (fBox_Store != null && fBox_Store.Id != value)
                    {
                        fBox_Store = null;
                    }
                    _storeId = value;
                }
            }
        }
        private string _storeId;
    
        public virtual string MD5
        {
            get;
            set;
        }
    
        public virtual string CheckSum
        {
            get;
            set;
        }
    
        public virtual long Size
        {
            get;
            set;
        }
    
        public virtual long UploadSize
        {
            get;
            set;
        }
    
        public virtual string Path
        {
            get;
            set;
        }
    
        public virtual int ExtensionValue
        {
            get;
            set;
        }
    
        public virtual string PCode
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual Store fBox_Store
        {
            get { return _fBox_Store; }
            set
            {
                // Assigning the reference already held does nothing, so the fixup runs only on a
                // real change.
                if (!ReferenceEquals(_fBox_Store, value))
                {
                    var previousValue = _fBox_Store;
                    _fBox_Store = value;
                    FixupfBox_Store(previousValue);
                }
            }
        }
        private Store _fBox_Store;
    
        public virtual ICollection<SpaceFile> fBox_SpaceFile
        {
            get
            {
                // The collection is created on first read as a FixupCollection wired to
                // FixupfBox_SpaceFile, so the getter never returns null.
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
                if (!ReferenceEquals(_fBox_SpaceFile, value))
                {
                    // The handler moves from the old collection to the new one. A replacement that
                    // is not a FixupCollection gets no handler, so changes to it no longer update
                    // SpaceFile.fBox_File.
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
        private ICollection<SpaceFile> _fBox_SpaceFile;

        #endregion

        #region Association Fixup
    
        private void FixupfBox_Store(Store previousValue)
        {
            // This first detaches the file from the store it left, then lists it once in the new
            // store and copies that store's Id into StoreId. Setting fBox_Store to null only
            // detaches, and StoreId keeps its old value.
            if (previousValue != null && previousValue.fBox_File.Contains(this))
            {
                previousValue.fBox_File.Remove(this);
            }
    
            if (fBox_Store != null)
            {
                if (!fBox_Store.fBox_File.Contains(this))
                {
                    fBox_Store.fBox_File.Add(this);
                }
                if (StoreId != fBox_Store.Id)
                {
                    StoreId = fBox_Store.Id;
                }
            }
        }

        private void FixupfBox_SpaceFile(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // Each added SpaceFile is pointed at this file. A removed one is cleared only if
                // it still points here, so an item already moved to another file keeps that link.
                foreach (SpaceFile item in e.NewItems)
                {
                    item.fBox_File = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (SpaceFile item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_File, this))
                    {
                        item.fBox_File = null;
                    }
                }
            }
        }

        #endregion
    }
}
