/*
 * Keeps an item record in step with its parent Compression, where the CompId key and the
 * fBox_Compression reference are two views of one link and each setter repairs the other. Setting
 * the reference moves the item between the parents' fBox_CompressionItems lists and copies the
 * parent's Id into CompId. Setting CompId to a different id detaches the reference but keeps the
 * key as given. Name carries no link logic.
 */
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Data
{
    public class CompressionItems
    {
        public string Name { get; set; }

        #region Primitive Properties
    
        public virtual string CompId
        {
            get { return _compId; }
            set
            {
                if (_compId != value)
                {
                    // Only a key that differs from the attached parent's Id detaches it, so
                    // writing the Id the parent already has keeps the link.
                    if (fBox_Compression != null && fBox_Compression.Id != value)
                    {
                        fBox_Compression = null;
                    }
                    _compId = value;
                }
            }
        }
        private string _compId;
    
        public virtual string SpaceFileId
        {
            get;
            set;
        }
    
        public virtual System.DateTime Version
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual Compression fBox_Compression
        {
            get { return _fBox_Compression; }
            set
            {
                if (!ReferenceEquals(_fBox_Compression, value))
                {
                    var previousValue = _fBox_Compression;
                    _fBox_Compression = value;
                    FixupfBox_Compression(previousValue);
                }
            }
        }
        private Compression _fBox_Compression;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Example: moving the item from parent A to parent B removes it from A's list, adds it to
        /// B's list once, and sets CompId to B's Id. Setting the reference to null removes it from
        /// the old list but leaves CompId unchanged.
        /// </summary>
        private void FixupfBox_Compression(Compression previousValue)
        {
            if (previousValue != null && previousValue.fBox_CompressionItems.Contains(this))
            {
                previousValue.fBox_CompressionItems.Remove(this);
            }
    
            if (fBox_Compression != null)
            {
                if (!fBox_Compression.fBox_CompressionItems.Contains(this))
                {
                    fBox_Compression.fBox_CompressionItems.Add(this);
                }
                if (CompId != fBox_Compression.Id)
                {
                    CompId = fBox_Compression.Id;
                }
            }
        }

        #endregion

    }
}
