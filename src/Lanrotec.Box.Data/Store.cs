/*
 * Maps a storage row with a path, a total Size, a Used amount and a disabled flag, plus the File
 * rows it holds. The fBox_File collection is created on first read as a FixupCollection whose
 * change events run FixupfBox_File. Adding a File therefore sets that file's fBox_Store to this
 * Store, and removing it clears the reference if it still points here.
 */
using System.Data.Entity.Core.Objects.DataClasses;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class Store
    {
	    #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string Path
        {
            get;
            set;
        }
    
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
    
        public virtual bool IsDisabled
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual ICollection<File> fBox_File
        {
            get
            {
                if (_fBox_File == null)
                {
                    var newCollection = new FixupCollection<File>();
                    newCollection.CollectionChanged += FixupfBox_File;
                    _fBox_File = newCollection;
                }
                return _fBox_File;
            }
            set
            {
                // Replacing the collection moves the change handler to the new FixupCollection. A
                // plain ICollection is stored without a handler, so later edits to it do not
                // update each File's fBox_Store.
                if (!ReferenceEquals(_fBox_File, value))
                {
                    var previousValue = _fBox_File as FixupCollection<File>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_File;
                    }
                    _fBox_File = value;
                    var newValue = value as FixupCollection<File>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_File;
                    }
                }
            }
        }
        private ICollection<File> _fBox_File;

        #endregion

        #region Association Fixup
    
        private void FixupfBox_File(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (File item in e.NewItems)
                {
                    item.fBox_Store = this;
                }
            }
    
            if (e.OldItems != null)
            {
                foreach (File item in e.OldItems)
                {
                    // This check skips a File that was already reassigned to another Store before
                    // its removal event arrived here.
                    if (ReferenceEquals(item.fBox_Store, this))
                    {
                        item.fBox_Store = null;
                    }
                }
            }
        }

        #endregion

    }
}
