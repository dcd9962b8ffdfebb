/*
 * Plain data record with no behavior: string ids, address and names, an OrgNO, an AccessByOneUser
 * flag and a CanAccessRoles string, all settable.
 */
namespace Lanrotec.Box.Data
{
    public class AccessSystem
    {
        public virtual string Id
        {
            get;
            set;
        }

        public virtual string Url
        {
            get;
            set;
        }

        public virtual string Name
        {
            get;
            set;
        }

        public virtual string FullName
        {
            get;
            set;
        }

        public virtual string OrgNO
        {
            get;
            set;
        }

        public virtual bool AccessByOneUser
        {
            get;
            set;
        }

        public virtual string CanAccessRoles
        {
            get;
            set;
        }

        /// <summary>
        /// Key1 and Key2, unlike the properties above, are not virtual, so a subclass cannot
        /// override them.
        /// </summary>
        public string Key1 { get; set; }

        public string Key2 { get; set; }
    }
}
