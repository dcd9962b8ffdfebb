/*
 * Maps one row tying a SpaceFileId to a DepartmentId with an integer ACL value; each setter stores
 * its value exactly as given.
 */
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Data.Entity.Core.Objects;

namespace Lanrotec.Box.Data
{
    public partial class SpaceFileDepartmentAuth
    {
       
	
        #region Primitive Properties
    
        public virtual string SpaceFileId
        {
            get;
            set;
        }
    
        public virtual string DepartmentId
        {
            get;
            set;
        }
    
        public virtual int ACL
        {
            get;
            set;
        }

        #endregion

    }
}
