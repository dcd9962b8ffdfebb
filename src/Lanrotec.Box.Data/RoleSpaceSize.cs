/*
 * Plain record pairing a RoleId and OrgId with a long SpaceSize value, with no behavior.
 */
namespace Lanrotec.Box.Data
{
    public class RoleSpaceSize
    {

        public virtual string RoleId
        {
            get;
            set;
        }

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
    }
}
