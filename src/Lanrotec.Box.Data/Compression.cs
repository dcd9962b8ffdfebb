/*
 * Maps a Compression row with timing, count, size, path, progress and message columns, together
 * with its CompressionItems. The item collection is created lazily as a FixupCollection, and its
 * change events run FixupfBox_CompressionItems to set or clear each item's fBox_Compression
 * back-reference. Replacing the whole collection through the setter moves that handler from the
 * old FixupCollection to the new one.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class Compression
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string CreateUserId
        {
            get;
            set;
        }
    
        public virtual global::System.DateTime CreateTime
        {
            get;
            set;
        }
    
        /// <summary>
        /// Nullable, unlike CreateTime and LastVersion, so a row can exist without an end time; the
        /// non-nullable DateTime columns hold DateTime.MinValue until they are set.
        /// </summary>
        public virtual Nullable<global::System.DateTime> EndTime
        {
            get;
            set;
        }
    
        public virtual int ItemCount
        {
            get;
            set;
        }
    
        public virtual global::System.DateTime LastVersion
        {
            get;
            set;
        }
    
        public virtual string PackageName
        {
            get;
            set;
        }
    
        public virtual long Size
        {
            get;
            set;
        }
    
        public virtual string Path
        {
            get;
            set;
        }
    
        public virtual Nullable<global::System.DateTime> LastDownTime
        {
            get;
            set;
        }
    
        public virtual int CompProgress
        {
            get;
            set;
        }
    
        public virtual string Msg
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// The getter never returns null: the first read builds a FixupCollection and hooks its
        /// change event, so adding an item here immediately points that item's fBox_Compression at
        /// this object.
        /// </summary>
        public virtual ICollection<CompressionItems> fBox_CompressionItems
        {
            get
            {
                if (_fBox_CompressionItems == null)
                {
                    var newCollection = new FixupCollection<CompressionItems>();
                    newCollection.CollectionChanged += FixupfBox_CompressionItems;
                    _fBox_CompressionItems = newCollection;
                }
                return _fBox_CompressionItems;
            }
            set
            {
                // Assigning the same instance does nothing; otherwise the old FixupCollection is
                // unhooked so its later changes no longer touch items. A plain ICollection that is
                // not a FixupCollection is stored without a hook, so its changes are not fixed up.
                if (!ReferenceEquals(_fBox_CompressionItems, value))
                {
                    var previousValue = _fBox_CompressionItems as FixupCollection<CompressionItems>;
                    if (previousValue != null)
                    {
                        previousValue.CollectionChanged -= FixupfBox_CompressionItems;
                    }
                    _fBox_CompressionItems = value;
                    var newValue = value as FixupCollection<CompressionItems>;
                    if (newValue != null)
                    {
                        newValue.CollectionChanged += FixupfBox_CompressionItems;
                    }
                }
            }
        }
        private ICollection<CompressionItems> _fBox_CompressionItems;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Keeps the other side of the association in step: each added item gets this object as its
        /// fBox_Compression, and each removed item loses it only if it still points here, so an
        /// item already moved to another Compression is left alone.
        /// </summary>
        private void FixupfBox_CompressionItems(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CompressionItems item in e.NewItems)
                {
                    item.fBox_Compression = this;
                }
            }
    
            // FixupCollection clears by removing items one at a time, so OldItems is filled here
            // for Clear as well as for Remove.
            if (e.OldItems != null)
            {
                foreach (CompressionItems item in e.OldItems)
                {
                    if (ReferenceEquals(item.fBox_Compression, this))
                    {
                        item.fBox_Compression = null;
                    }
                }
            }
        }

        #endregion

    }
}
