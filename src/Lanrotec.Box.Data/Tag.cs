/*
 * Holds a tag for a space with a type name and a FileCount that is only stored here; nothing in
 * this class keeps the count current.
 */
namespace Lanrotec.Box.Data
{
    public class Tag
    {
        #region Primitive Properties
    
        public virtual string SpaceId
        {
            get;
            set;
        }
    
        public virtual string TagName
        {
            get;
            set;
        }
    
        public virtual string TypeName
        {
            get;
            set;
        }
    
        public virtual int FileCount
        {
            get;
            set;
        }

        #endregion

    }
}
