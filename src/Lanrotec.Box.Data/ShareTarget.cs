/*
 * Maps a share target that links to its Share through FetchCode rather than through an Id. Setting
 * fBox_Share runs FixupfBox_Share, which moves this target between the Shares' fBox_ShareTarget
 * collections and copies the Share's FetchCode into this row. Setting FetchCode to a value the
 * linked Share does not have drops that link.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class ShareTarget
    {
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string Type
        {
            get;
            set;
        }
    
        public virtual string ToId
        {
            get;
            set;
        }
    
        public virtual string FetchCode
        {
            get
            {
                return _fetchCode;
            }
            set
            {
                if (_fetchCode != value)
                {
                    // Example: the row is linked to a Share whose FetchCode is "x" and FetchCode
                    // is then set to "y". The link is cleared, its fixup removes this row from
                    // that Share's fBox_ShareTarget, and FetchCode ends as "y"; setting "x"
                    // instead keeps the link.
                    if (fBox_Share != null && fBox_Share.FetchCode != value)
                    {
                        fBox_Share = null;
                    }
                    _fetchCode = value;
                }
            }
        }
        private string _fetchCode;

        #endregion

        #region Navigation Properties
    
        public virtual Share fBox_Share
        {
            get
            {
                return _fBox_Share;
            }
            set
            {
                if (!ReferenceEquals(_fBox_Share, value))
                {
                    var previousValue = _fBox_Share;
                    _fBox_Share = value;
                    FixupfBox_Share(previousValue);
                }
            }
        }
        private Share _fBox_Share;

        #endregion

        #region Association Fixup
    
        /// <summary>
        /// Clearing fBox_Share only removes this row from the old Share's list; there is no branch
        /// for a null Share, so FetchCode keeps its value.
        /// </summary>
        private void FixupfBox_Share(Share previousValue)
        {
            if (previousValue != null && previousValue.fBox_ShareTarget.Contains(this))
            {
                previousValue.fBox_ShareTarget.Remove(this);
            }
    
            if (fBox_Share != null)
            {
                if (!fBox_Share.fBox_ShareTarget.Contains(this))
                {
                    fBox_Share.fBox_ShareTarget.Add(this);
                }
                if (FetchCode != fBox_Share.FetchCode)
                {
                    FetchCode = fBox_Share.FetchCode;
                }
            }
        }

        #endregion

    }
}
