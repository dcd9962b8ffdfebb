/*
 * Keeps one space entry's column values and its in-memory object graph consistent. Each single
 * reference (File, Space, parent entry) is paired with a string key. Each child collection updates
 * the back-reference of items added to or removed from it. Assigning a reference runs a private
 * fixup: it takes this entry out of the old target's collection, adds it to the new one and copies
 * the target's Id into the key. Assigning a key drops a reference whose Id no longer matches, and
 * the _settingFK flag stops that drop from nulling the key again. Collection getters create their
 * collection on first read and subscribe a handler that sets or clears each item's reference back
 * to this entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
namespace Lanrotec.Box.Data
{
    /// <summary>
    /// A file or folder entry in a user space. It has a foreign key with a matching navigation to
    /// File, Space and a parent SpaceFile, and it owns collections of children, shares, extensions,
    /// attachments and permissions. Each key is kept in step with its navigation.
    /// </summary>
    public class SpaceFile
    {
        #region Primitive Properties
    
        /// <summary>
        /// Children copy this value into their ParentId only when their fBox_SpaceFile2 is assigned
        /// to this entry, so a later change here leaves their ParentId as it was.
        /// </summary>
        public virtual string Id
        {
            get;
            set;
        }
    
        /// <summary>
        /// _settingFK is raised while the key changes. If the navigation is cleared because its Id
        /// no longer matches, the fixup then does not also set the key to null and overwrite the
        /// value being assigned.
        /// </summary>
        public virtual string FileId
        {
            get { return _fileId; }
            set
            {
                try
                {
                    // The flag is raised before the comparison so it covers the navigation clear
                    // below; with an equal value the setter only toggles the flag and leaves
                    // through finally.
                    _settingFK = true;
                    // Strings compare by value, so an equal string from another instance is a
                    // no-op and no fixup runs.
                    if (_fileId != value)
                    {
                        // Example: with fBox_File.Id "a" and value "b", the reference is cleared,
                        // FixupfBox_File removes this entry from the old File's collection, and
                        // FileId ends as "b" with no File attached. If the attached File already
                        // has Id "b", it is kept.
                        if (fBox_File != null && fBox_File.Id != value)
                        {
                            fBox_File = null;
                        }
                        // Assigning null while a File is attached clears that reference too,
                        // unless that File's own Id is null.
                        _fileId = value;
                    }
                }
                finally
                {
                    // Reset in finally so that an exception in the navigation fixup does not leave
                    // _settingFK set. If it stayed set, later clearing of a reference would no
                    // longer null its key.
                    _settingFK = false;
                }
            }
        }
        /// <summary>
        /// FixupfBox_File writes the key through the FileId setter rather than this field, so the
        /// reference check in the setter applies there as well.
        /// </summary>
        private string _fileId;
    
        /// <summary>
        /// Same guard as FileId: a mismatched Space is dropped while the new key is kept.
        /// </summary>
        public virtual string SpaceID
        {
            get { return _spaceID; }
            set
            {
                try
                {
                    // This is the same single flag the other key setters use; it shows only that
                    // some key setter is running, not which one.
                    _settingFK = true;
                    if (_spaceID != value)
                    {
                        // Example: an attached Space with Id "s1" and a new SpaceID "s2" leave
                        // fBox_Space null and SpaceID "s2", and that Space's fBox_SpaceFile no
                        // longer holds this entry.
                        if (fBox_Space != null && fBox_Space.Id != value)
                        {
                            fBox_Space = null;
                        }
                        _spaceID = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }
        private string _spaceID;
    
        public virtual string Name
        {
            get;
            set;
        }
    
        /// <summary>
        /// ParentId links to the parent SpaceFile through fBox_SpaceFile2. A null value is allowed.
        /// </summary>
        public virtual string ParentId
        {
            get { return _parentId; }
            set
            {
                try
                {
                    // Setting ParentId to the current parent's Id keeps fBox_SpaceFile2. Any other
                    // changed value, null included, detaches this entry from that parent's
                    // fBox_SpaceFile1.
                    _settingFK = true;
                    if (_parentId != value)
                    {
                        if (fBox_SpaceFile2 != null && fBox_SpaceFile2.Id != value)
                        {
                            fBox_SpaceFile2 = null;
                        }
                        // The key may name an entry that is not loaded; fBox_SpaceFile2 then stays
                        // null until something assigns it.
                        _parentId = value;
                    }
                }
                finally
                {
                    _settingFK = false;
                }
            }
        }
        private string _parentId;
    
        public virtual long Size
        {
            get;
            set;
        }
    
        public virtual string Extension
        {
            get;
            set;
        }
    
        public virtual string UserId
        {
            get;
            set;
        }
    
        public virtual string ArticleId
        {
            get;
            set;
        }
    
        public virtual string Remark
        {
            get;
            set;
        }
    
        /// <summary>
        /// Not nullable, so a new instance holds default(DateTime) until a value is set.
        /// </summary>
        public virtual System.DateTime Time
        {
            get;
            set;
        }
    
        public virtual int Star
        {
            get;
            set;
        }
    
        /// <summary>
        /// This is a stored number only: adding to or removing from fBox_ShareFile does not change
        /// it.
        /// </summary>
        public virtual int ShareCount
        {
            get;
            set;
        }
    
        public virtual int Type
        {
            get;
            set;
        }
    
        public virtual int State
        {
            get;
            set;
        }
    
        /// <summary>
        /// Nullable, so a null ACL is a value of its own, separate from zero.
        /// </summary>
        public virtual Nullable<int> ACL
        {
            get;
            set;
        }
    
        /// <summary>
        /// Nothing in this class updates Version or ContentVersion when other properties change;
        /// callers must set them.
        /// </summary>
        public virtual System.DateTime Version
        {
            get;
            set;
        }
    
        public virtual System.DateTime ContentVersion
        {
            get;
            set;
        }
    
        /// <summary>
        /// Nullable, so a null MaxSize means no value was set. It is not the same as zero.
        /// </summary>
        public virtual Nullable<long> MaxSize
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// Assigning the current File again does nothing, so calls that come back into this setter
        /// with the same value stop here instead of rerunning the fixup.
        /// </summary>
        public virtual File fBox_File
        {
            get { return _fBox_File; }
            set
            {
                if (!ReferenceEquals(_fBox_File, value))
                {
                    // The old value is captured before the field changes because the fixup needs
                    // it to remove this entry from the old File's collection.
                    var previousValue = _fBox_File;
                    _fBox_File = value;
                    // The fixup runs after the field is set, so inside it fBox_File already
                    // returns the new File.
                    FixupfBox_File(previousValue);
                }
            }
        }
        private File _fBox_File;
    
        public virtual ICollection<ShareFile> fBox_ShareFile
        {
            get
            {
                // Created on first read, so every entry starts with an empty, subscribed
                // collection even if none was assigned.
                if (_fBox_ShareFile == null)
                {
                    var newCollection = new FixupCollection<ShareFile>();
                    // The handler is attached before the collection is handed out, so adds made
                    // through the returned collection set each item's back-reference.
                    newCollection.CollectionChanged += FixupfBox_ShareFile;
                    _fBox_ShareFile = newCollection;
                }
                return _fBox_ShareFile;
            }
            set
            {
                // Only a FixupCollection gets the handler. A plain ICollection assigned here is
                // stored as it is, and adding to it will not set ShareFile.fBox_SpaceFile.
                if (!ReferenceEquals(_fBox_ShareFile, value))
                {
                    var previousValue = _fBox_ShareFile as FixupCollection<ShareFile>;
                    if (previousValue != null)
                    {
                        // Unsubscribing stops the replaced collection from pointing items at this
                        // entry later. The setter does not walk either collection's items, so
                        // their references stay as they were.
                        previousValue.CollectionChanged -= FixupfBox_ShareFile;
                    }
                    // Storing null is allowed; the next read then creates a fresh empty
                    // collection.
                    _fBox_ShareFile = value;
                    var newValue = value as FixupCollection<ShareFile>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_ShareFile;
                    }
                }
            }
        }
        private ICollection<ShareFile> _fBox_ShareFile;
    
        /// <summary>
        /// Works like fBox_File but pairs with SpaceID and the Space's fBox_SpaceFile collection.
        /// </summary>
        public virtual Space fBox_Space
        {
            get { return _fBox_Space; }
            set
            {
                if (!ReferenceEquals(_fBox_Space, value))
                {
                    // Captured before the overwrite so FixupfBox_Space can detach this entry from
                    // the old Space.
                    var previousValue = _fBox_Space;
                    _fBox_Space = value;
                    FixupfBox_Space(previousValue);
                }
            }
        }
        private Space _fBox_Space;
    
        /// <summary>
        /// Children of this entry, meaning entries whose fBox_SpaceFile2 is this one. Adding a
        /// child here sets its parent reference and ParentId.
        /// </summary>
        public virtual ICollection<SpaceFile> fBox_SpaceFile1
        {
            get
            {
                // Same lazy creation as fBox_ShareFile, so each entry gets its own child list.
                if (_fBox_SpaceFile1 == null)
                {
                    var newCollection = new FixupCollection<SpaceFile>();
                    newCollection.CollectionChanged += FixupfBox_SpaceFile1;
                    _fBox_SpaceFile1 = newCollection;
                }
                return _fBox_SpaceFile1;
            }
            set
            {
                // Swapping the list neither moves children nor changes their ParentId; only later
                // adds and removes on a FixupCollection are fixed up.
                if (!ReferenceEquals(_fBox_SpaceFile1, value))
                {
                    var previousValue = _fBox_SpaceFile1 as FixupCollection<SpaceFile>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_SpaceFile1;
                    }
                    _fBox_SpaceFile1 = value;
                    var newValue = value as FixupCollection<SpaceFile>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_SpaceFile1;
                    }
                }
            }
        }
        private ICollection<SpaceFile> _fBox_SpaceFile1;
    
        /// <summary>
        /// Parent entry. Assigning it moves this entry between the parents' fBox_SpaceFile1
        /// collections.
        /// </summary>
        public virtual SpaceFile fBox_SpaceFile2
        {
            get { return _fBox_SpaceFile2; }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFile2, value))
                {
                    // Example: moving an entry from folder A to folder B removes it from
                    // A.fBox_SpaceFile1, adds it to B.fBox_SpaceFile1 and sets ParentId to B.Id.
                    var previousValue = _fBox_SpaceFile2;
                    _fBox_SpaceFile2 = value;
                    FixupfBox_SpaceFile2(previousValue);
                }
            }
        }
        private SpaceFile _fBox_SpaceFile2;
    
        /// <summary>
        /// Items added here get their fBox_SpaceFile set to this entry by FixupfBox_SpaceFileEx;
        /// the setter follows the same subscribe and unsubscribe rule as fBox_ShareFile.
        /// </summary>
        public virtual ICollection<SpaceFileEx> fBox_SpaceFileEx
        {
            get
            {
                if (_fBox_SpaceFileEx == null)
                {
                    var newCollection = new FixupCollection<SpaceFileEx>();
                    newCollection.CollectionChanged += FixupfBox_SpaceFileEx;
                    _fBox_SpaceFileEx = newCollection;
                }
                return _fBox_SpaceFileEx;
            }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFileEx, value))
                {
                    var previousValue = _fBox_SpaceFileEx as FixupCollection<SpaceFileEx>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_SpaceFileEx;
                    }
                    _fBox_SpaceFileEx = value;
                    var newValue = value as FixupCollection<SpaceFileEx>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_SpaceFileEx;
                    }
                }
            }
        }
        private ICollection<SpaceFileEx> _fBox_SpaceFileEx;
    
        /// <summary>
        /// Same lazy, subscribed collection; FixupfBox_WorkAttachment keeps each attachment's
        /// fBox_SpaceFile in step.
        /// </summary>
        public virtual ICollection<WorkAttachment> fBox_WorkAttachment
        {
            get
            {
                if (_fBox_WorkAttachment == null)
                {
                    var newCollection = new FixupCollection<WorkAttachment>();
                    newCollection.CollectionChanged += FixupfBox_WorkAttachment;
                    _fBox_WorkAttachment = newCollection;
                }
                return _fBox_WorkAttachment;
            }
            set
            {
                if (!ReferenceEquals(_fBox_WorkAttachment, value))
                {
                    var previousValue = _fBox_WorkAttachment as FixupCollection<WorkAttachment>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_WorkAttachment;
                    }
                    _fBox_WorkAttachment = value;
                    var newValue = value as FixupCollection<WorkAttachment>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_WorkAttachment;
                    }
                }
            }
        }
        private ICollection<WorkAttachment> _fBox_WorkAttachment;
    
        /// <summary>
        /// Role permission rows. Their fBox_SpaceFile is set on add and cleared on remove by
        /// FixupfBox_SpaceFileRoleAuth.
        /// </summary>
        public virtual ICollection<SpaceFileRoleAuth> fBox_SpaceFileRoleAuth
        {
            get
            {
                if (_fBox_SpaceFileRoleAuth == null)
                {
                    var newCollection = new FixupCollection<SpaceFileRoleAuth>();
                    newCollection.CollectionChanged += FixupfBox_SpaceFileRoleAuth;
                    _fBox_SpaceFileRoleAuth = newCollection;
                }
                return _fBox_SpaceFileRoleAuth;
            }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFileRoleAuth, value))
                {
                    var previousValue = _fBox_SpaceFileRoleAuth as FixupCollection<SpaceFileRoleAuth>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_SpaceFileRoleAuth;
                    }
                    _fBox_SpaceFileRoleAuth = value;
                    var newValue = value as FixupCollection<SpaceFileRoleAuth>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_SpaceFileRoleAuth;
                    }
                }
            }
        }
        private ICollection<SpaceFileRoleAuth> _fBox_SpaceFileRoleAuth;
    
        /// <summary>
        /// User permission rows, handled the same way as the role rows through
        /// FixupfBox_SpaceFileUserAuth.
        /// </summary>
        public virtual ICollection<SpaceFileUserAuth> fBox_SpaceFileUserAuth
        {
            get
            {
                if (_fBox_SpaceFileUserAuth == null)
                {
                    var newCollection = new FixupCollection<SpaceFileUserAuth>();
                    newCollection.CollectionChanged += FixupfBox_SpaceFileUserAuth;
                    _fBox_SpaceFileUserAuth = newCollection;
                }
                return _fBox_SpaceFileUserAuth;
            }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFileUserAuth, value))
                {
                    var previousValue = _fBox_SpaceFileUserAuth as FixupCollection<SpaceFileUserAuth>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_SpaceFileUserAuth;
                    }
                    _fBox_SpaceFileUserAuth = value;
                    var newValue = value as FixupCollection<SpaceFileUserAuth>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_SpaceFileUserAuth;
                    }
                }
            }
        }
        private ICollection<SpaceFileUserAuth> _fBox_SpaceFileUserAuth;

        /// <summary>
        /// Same pattern; a FetchCode added here is pointed at this entry.
        /// </summary>
        public virtual ICollection<FetchCode> fBox_FetchCode
        {
            get
            {
                if (_fBox_FetchCode == null)
                {
                    var newCollection = new FixupCollection<FetchCode>();
                    newCollection.CollectionChanged += FixupfBox_FetchCode;
                    _fBox_FetchCode = newCollection;
                }
                return _fBox_FetchCode;
            }
            set
            {
                if (!ReferenceEquals(_fBox_FetchCode, value))
                {
                    var previousValue = _fBox_FetchCode as FixupCollection<FetchCode>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_FetchCode;
                    }
                    _fBox_FetchCode = value;
                    var newValue = value as FixupCollection<FetchCode>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_FetchCode;
                    }
                }
            }
        }
        private ICollection<FetchCode> _fBox_FetchCode;

        /// <summary>
        /// Same pattern; a plain ICollection assigned here gets no handler, so its DepartmentFolder
        /// items are not fixed up.
        /// </summary>
        public virtual ICollection<DepartmentFolder> fBox_DepartmentFolder
        {
            get
            {
                if (_fBox_DepartmentFolder == null)
                {
                    var newCollection = new FixupCollection<DepartmentFolder>();
                    newCollection.CollectionChanged += FixupfBox_DepartmentFolder;
                    _fBox_DepartmentFolder = newCollection;
                }
                return _fBox_DepartmentFolder;
            }
            set
            {
                if (!ReferenceEquals(_fBox_DepartmentFolder, value))
                {
                    var previousValue = _fBox_DepartmentFolder as FixupCollection<DepartmentFolder>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_DepartmentFolder;
                    }
                    _fBox_DepartmentFolder = value;
                    var newValue = value as FixupCollection<DepartmentFolder>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_DepartmentFolder;
                    }
                }
            }
        }
        private ICollection<DepartmentFolder> _fBox_DepartmentFolder;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Shared by all three key setters. It is true only while a key setter runs, so only then
        /// does clearing a navigation leave the key as it is.
        /// </summary>
        private bool _settingFK = false;
    
        /// <summary>
        /// Unlike File and SpaceFileRoleAuth, clearing fBox_File directly also nulls FileId. When
        /// the clear comes from the FileId setter, _settingFK blocks this.
        /// </summary>
        private void FixupfBox_File(File previousValue)
        {
            // Contains is checked first so Remove is only called when the old File still holds
            // this entry.
            if (previousValue != null && previousValue.fBox_SpaceFile.Contains(this))
            {
                previousValue.fBox_SpaceFile.Remove(this);
            }
    
            if (fBox_File != null)
            {
                if (!fBox_File.fBox_SpaceFile.Contains(this))
                {
                    // The Contains check keeps this entry from being added twice to the File's
                    // collection.
                    fBox_File.fBox_SpaceFile.Add(this);
                }
                if (FileId != fBox_File.Id)
                {
                    // Written through the FileId setter; the new value equals fBox_File.Id, so
                    // that setter keeps the reference. Example: attaching a File with Id "f9" to
                    // an entry whose FileId is "f1" ends with FileId "f9" and the File still
                    // attached.
                    FileId = fBox_File.Id;
                }
            }
            else if (!_settingFK)
            {
                // Reached when the reference was cleared outside a key setter, so the key follows
                // the reference to null.
                FileId = null;
            }
        }
    
        private void FixupfBox_Space(Space previousValue)
        {
            // The entry leaves the old Space's collection before joining the new one, so it is
            // listed under one Space at a time.
            if (previousValue != null && previousValue.fBox_SpaceFile.Contains(this))
            {
                previousValue.fBox_SpaceFile.Remove(this);
            }
    
            if (fBox_Space != null)
            {
                if (!fBox_Space.fBox_SpaceFile.Contains(this))
                {
                    fBox_Space.fBox_SpaceFile.Add(this);
                }
                if (SpaceID != fBox_Space.Id)
                {
                    // Because the value matches fBox_Space.Id, the SpaceID setter does not clear
                    // the Space that was just attached.
                    SpaceID = fBox_Space.Id;
                }
            }
            else if (!_settingFK)
            {
                // Without a key setter running, clearing fBox_Space also nulls SpaceID.
                SpaceID = null;
            }
        }
    
        /// <summary>
        /// The parent's child collection is fBox_SpaceFile1. Removing from the old parent and
        /// adding to the new one keeps one entry from appearing under two parents.
        /// </summary>
        private void FixupfBox_SpaceFile2(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_SpaceFile1.Contains(this))
            {
                previousValue.fBox_SpaceFile1.Remove(this);
            }
    
            // If the new parent's child list already holds this entry, it is not added a second
            // time.
            if (fBox_SpaceFile2 != null)
            {
                if (!fBox_SpaceFile2.fBox_SpaceFile1.Contains(this))
                {
                    fBox_SpaceFile2.fBox_SpaceFile1.Add(this);
                }
                if (ParentId != fBox_SpaceFile2.Id)
                {
                    // The new parent's Id is copied at this moment; later changes to that Id are
                    // not copied here.
                    ParentId = fBox_SpaceFile2.Id;
                }
            }
            else if (!_settingFK)
            {
                // Clearing the parent reference outside ParentId's setter makes this a root entry
                // with a null ParentId.
                ParentId = null;
            }
        }

        private void FixupfBox_ShareFile(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems and OldItems are both checked, so a replace event points the new item here
            // and releases the old one. An event carrying neither changes nothing.
            if (e.NewItems != null)
            {
                foreach (ShareFile item in e.NewItems)
                {
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (ShareFile item in e.OldItems)
                {
                    // Cleared only if the item still points here, so an item already moved to
                    // another entry keeps its new reference.
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        /// <summary>
        /// Adding an entry to this collection sets its parent to this. That may pull it out of
        /// another parent's children through its fixup.
        /// </summary>
        private void FixupfBox_SpaceFile1(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (SpaceFile item in e.NewItems)
                {
                    // Setting the child's parent runs its FixupfBox_SpaceFile2. That removes it
                    // from its previous parent's children and sets its ParentId to this entry's
                    // Id.
                    item.fBox_SpaceFile2 = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (SpaceFile item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_SpaceFile2, this))
                    {
                        // Clearing the parent through the navigation, outside a key setter, also
                        // nulls the child's ParentId.
                        item.fBox_SpaceFile2 = null;
                    }
                }
            }
        }

        private void FixupfBox_SpaceFileEx(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (SpaceFileEx item in e.NewItems)
                {
                    // Each added extension row is pointed at this entry; removed rows are released
                    // below only if they still point here.
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (SpaceFileEx item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        private void FixupfBox_WorkAttachment(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (WorkAttachment item in e.NewItems)
                {
                    // The same add and remove rule as the other child handlers, applied to
                    // WorkAttachment items.
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (WorkAttachment item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        private void FixupfBox_SpaceFileRoleAuth(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (SpaceFileRoleAuth item in e.NewItems)
                {
                    // Added role permission rows take this entry as their fBox_SpaceFile.
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (SpaceFileRoleAuth item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        private void FixupfBox_SpaceFileUserAuth(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (SpaceFileUserAuth item in e.NewItems)
                {
                    // Added user permission rows take this entry as their fBox_SpaceFile.
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (SpaceFileUserAuth item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        private void FixupfBox_FetchCode(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (FetchCode item in e.NewItems)
                {
                    // Added fetch codes take this entry as their fBox_SpaceFile.
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (FetchCode item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        private void FixupfBox_DepartmentFolder(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DepartmentFolder item in e.NewItems)
                {
                    item.fBox_SpaceFile = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (DepartmentFolder item in e.OldItems)
                {
                    // A folder row that another entry has since taken over is left attached to
                    // that entry.
                    if (ReferenceEquals(item.fBox_SpaceFile, this))
                    {
                        item.fBox_SpaceFile = null;
                    }
                }
            }
        }

        #endregion
    }
}
