/*
 * Maps a shortcut row with an Id, Location, Owner, InfoType, InfoId and Name, all plain string
 * auto-properties. Because no setter has logic, any consistency between InfoType and InfoId rests
 * with the code that writes them.
 */
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class Shortcuts
    {
       
	
        #region Primitive Properties
    
        public virtual string Id
        {
            get;
            set;
        }
    
        public virtual string Location
        {
            get;
            set;
        }
    
        public virtual string Owner
        {
            get;
            set;
        }
    
        public virtual string InfoType
        {
            get;
            set;
        }
    
        public virtual string InfoId
        {
            get;
            set;
        }
    
        public virtual string Name
        {
            get;
            set;
        }

        #endregion

    }
}
