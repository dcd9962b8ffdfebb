/*
 * Maps a row holding an OrgId and two long amounts, SpaceSize and Used, as plain auto-properties
 * with no logic on set.
 */
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class OrgSpaceSize
    {
	
        #region Primitive Properties
    
        public virtual string OrgId
        {
            get;
            set;
        }
    
        public virtual long SpaceSize
        {
            get;
            set;
        }
    
        public virtual long Used
        {
            get;
            set;
        }

        #endregion

    }
}
