/*
 * Maps a row tying a ClientId and a UserId to a BindUserId using plain string auto-properties; no
 * navigation property or fixup links these ids to objects.
 */
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class SystemClientUser
    {
       
	
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string ClientId
        {
            get;
            set;
        }
    
        public virtual string UserId
        {
            get;
            set;
        }
    
        public virtual string BindUserId
        {
            get;
            set;
        }

        #endregion

    }
}
