/*
 * Pairs a group name with a tag string as two plain properties with no checks.
 */
namespace Lanrotec.Box.Data
{
    public class TagGroup
    {
        #region Primitive Properties
    
        public virtual string GroupName
        {
            get;
            set;
        }
    
        public virtual string Tag
        {
            get;
            set;
        }

        #endregion

    }
}
