/*
 * A plain entity that describes a client system: its Url, names, organisation fields, a Key, a
 * one-user access flag and a roles string.
 */
using System.Data.Entity.Core.Objects.DataClasses;
namespace Lanrotec.Box.Data
{
    public class SystemClient
    {
        public virtual string Id { get; set; }
        public virtual string Url { get; set; }
        public virtual string Name { get; set; }
        public virtual string FullName { get; set; }
        public virtual string OrgNO { get; set; }
        public virtual string OrgId { get; set; }
        public virtual string Key { get; set; }
        public virtual bool AccessByOneUser { get; set; }
        public virtual string CanAccessRoles { get; set; }
    }
}
