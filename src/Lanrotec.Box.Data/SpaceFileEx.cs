/*
 * Maps an extra row for a SpaceFile, where Type names the kind of entry and Value holds it, with
 * constants for the tag and summary type names. SpaceFileId and fBox_SpaceFile are kept in step.
 * Setting the navigation property runs FixupfBox_SpaceFile, which moves this row between the
 * SpaceFiles' fBox_SpaceFileEx collections and copies the file's Id. Setting an Id the linked
 * SpaceFile lacks drops the link.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class SpaceFileEx
    {
        /// <summary>
        /// 标签（逗号分隔）与摘要的 Type 值
        /// </summary>
        public const string TagsType = "Tags";
        public const string SummaryType = "Summary";
        /// <summary>
        /// Holds the same string as SummaryType, so comparing Type with either constant matches the
        /// same rows.
        /// </summary>
        public const string TypeSummary = SummaryType;
	
        #region Primitive Properties
    
        public virtual string SpaceFileId
        {
            get
            {
                return _spaceFileId;
            }
            set
            {
                if (_spaceFileId != value)
                {
                    // Example: the row is linked to a SpaceFile with Id "a" and SpaceFileId is set
                    // to "b". The link is cleared, its fixup removes this row from that file's
                    // fBox_SpaceFileEx, and then "b" is stored.
                    if (fBox_SpaceFile != null && fBox_SpaceFile.Id != value)
                    {
                        fBox_SpaceFile = null;
                    }
                    _spaceFileId = value;
                }
            }
        }
        private string _spaceFileId;
    
        public virtual string Value
        {
            get;
            set;
        }
    
        public virtual string Type
        {
            get;
            set;
        }

        #endregion

        #region Navigation Properties
    
        public virtual SpaceFile fBox_SpaceFile
        {
            get
            {
                return _fBox_SpaceFile;
            }
            set
            {
                if (!ReferenceEquals(_fBox_SpaceFile, value))
                {
                    var previousValue = _fBox_SpaceFile;
                    _fBox_SpaceFile = value;
                    FixupfBox_SpaceFile(previousValue);
                }
            }
        }
        private SpaceFile _fBox_SpaceFile;

        #endregion

        #region Association Fixup
    
        private void FixupfBox_SpaceFile(SpaceFile previousValue)
        {
            if (previousValue != null && previousValue.fBox_SpaceFileEx.Contains(this))
            {
                previousValue.fBox_SpaceFileEx.Remove(this);
            }
    
            if (fBox_SpaceFile != null)
            {
                if (!fBox_SpaceFile.fBox_SpaceFileEx.Contains(this))
                {
                    fBox_SpaceFile.fBox_SpaceFileEx.Add(this);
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
