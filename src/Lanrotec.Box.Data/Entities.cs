/*
 * Defines the Entity Framework ObjectContext for this data model under the container Entities,
 * turning on lazy loading in every constructor and exposing one ObjectSet per entity set. Each set
 * property creates its ObjectSet on first read and caches it in a private field. Callers choose
 * the connection by constructor: a configured name, a connection string, or an existing
 * EntityConnection. BoxEntitys derives from this class and changes only its disposal.
 */
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.EntityClient;

namespace Lanrotec.Box.Data
{
    public class Entities : ObjectContext
    {
        /// <summary>
        /// The name= form makes Entity Framework look up a connection string entry called Entities
        /// in the application configuration instead of parsing this text as a connection string.
        /// </summary>
        public const string ConnectionString = "name=Entities";
        /// <summary>
        /// Passed to every base constructor as the default container, which lets CreateObjectSet
        /// below resolve bare entity set names such as File.
        /// </summary>
        public const string ContainerName = "Entities";
    
        #region 构造函数

        public Entities()
            : base(ConnectionString, ContainerName)
        {
            // Navigation properties declared virtual, such as FetchCode.fBox_SpaceFile, can then
            // be fetched on first read instead of needing an explicit Include or Load.
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// The argument may be a full entity connection string or another name= reference; the
        /// container name stays fixed either way.
        /// </summary>
        public Entities(string connectionString)
            : base(connectionString, ContainerName)
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// The context works over the given connection; BoxEntitys compares its Connection with the
        /// transaction's DBConnection to decide whether to dispose.
        /// </summary>
        public Entities(EntityConnection connection)
            : base(connection, ContainerName)
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion
        #region ObjectSet Properties

        ObjectSet< File> _file;
        public ObjectSet< File> File
        {
            // On first read CreateObjectSet builds the set for entity set File in the default
            // container; after that, ?? returns the cached field, so two reads of context.File
            // give the same object.
            get { return _file  ?? (_file = CreateObjectSet< File>("File")); }
        }

        ObjectSet<Share> _share;
        public ObjectSet<Share> Share
        {
            get { return _share  ?? (_share = CreateObjectSet<Share>("Share")); }
        }

        ObjectSet<Space> _space;
        public ObjectSet<Space> Space
        {
            get { return _space  ?? (_space = CreateObjectSet<Space>("Space")); }
        }

        ObjectSet<SpaceFile> _spaceFile;
        public ObjectSet<SpaceFile> SpaceFile
        {
            get { return _spaceFile  ?? (_spaceFile = CreateObjectSet<SpaceFile>("SpaceFile")); }
        }

        ObjectSet<Store> _store;
        public ObjectSet<Store> Store
        {
            get { return _store  ?? (_store = CreateObjectSet<Store>("Store")); }
        }

        ObjectSet<FetchCode> _fetchCode;
        public ObjectSet<FetchCode> FetchCode
        {
            // FetchCode entities read through this set keep SpaceFileId and fBox_SpaceFile in step
            // through their own fixup logic.
            get { return _fetchCode  ?? (_fetchCode = CreateObjectSet<FetchCode>("FetchCode")); }
        }

        ObjectSet<ShareTarget> _shareTarget;
        public ObjectSet<ShareTarget> ShareTarget
        {
            get { return _shareTarget  ?? (_shareTarget = CreateObjectSet<ShareTarget>("ShareTarget")); }
        }

        ObjectSet<SpaceFileEx> _spaceFileEx;
        public ObjectSet<SpaceFileEx> SpaceFileEx
        {
            // The string literal must name an entity set in the Entities container; a mismatch
            // makes CreateObjectSet throw on the first read, not when the context is built.
            get { return _spaceFileEx  ?? (_spaceFileEx = CreateObjectSet<SpaceFileEx>("SpaceFileEx")); }
        }

        ObjectSet<DepartmentSpace> _departmentSpace;
        public ObjectSet<DepartmentSpace> DepartmentSpace
        {
            get { return _departmentSpace  ?? (_departmentSpace = CreateObjectSet<DepartmentSpace>("DepartmentSpace")); }
        }

        ObjectSet<TagGroup> _tagGroup;
        public ObjectSet<TagGroup> TagGroup
        {
            get { return _tagGroup  ?? (_tagGroup = CreateObjectSet<TagGroup>("TagGroup")); }
        }

        ObjectSet<Org> _org;
        public ObjectSet<Org> Org
        {
            get { return _org  ?? (_org = CreateObjectSet<Org>("Org")); }
        }

        ObjectSet<Department> _department;
        public ObjectSet<Department> Department
        {
            get { return _department  ?? (_department = CreateObjectSet<Department>("Department")); }
        }

        ObjectSet<Role> _role;
        public ObjectSet<Role> Role
        {
            get { return _role  ?? (_role = CreateObjectSet<Role>("Role")); }
        }

        ObjectSet<UserRole> _userRole;
        public ObjectSet<UserRole> UserRole
        {
            get { return _userRole  ?? (_userRole = CreateObjectSet<UserRole>("UserRole")); }
        }

        ObjectSet<OrgSpaceSize> _orgSpaceSize;
        public ObjectSet<OrgSpaceSize> OrgSpaceSize
        {
            get { return _orgSpaceSize  ?? (_orgSpaceSize = CreateObjectSet<OrgSpaceSize>("OrgSpaceSize")); }
        }

        ObjectSet<RoleSpaceSize> _roleSpaceSize;
        public ObjectSet<RoleSpaceSize> RoleSpaceSize
        {
            get { return _roleSpaceSize  ?? (_roleSpaceSize = CreateObjectSet<RoleSpaceSize>("RoleSpaceSize")); }
        }

        ObjectSet<Comment> _comment;
        public ObjectSet<Comment> Comment
        {
            get { return _comment  ?? (_comment = CreateObjectSet<Comment>("Comment")); }
        }

        ObjectSet<WorkAttachment> _workAttachment;
        public ObjectSet<WorkAttachment> WorkAttachment
        {
            get { return _workAttachment  ?? (_workAttachment = CreateObjectSet<WorkAttachment>("WorkAttachment")); }
        }

        ObjectSet<UserSpace> _userSpace;
        public ObjectSet<UserSpace> UserSpace
        {
            get { return _userSpace  ?? (_userSpace = CreateObjectSet<UserSpace>("UserSpace")); }
        }

        ObjectSet<OrgSpace> _orgSpace;
        public ObjectSet<OrgSpace> OrgSpace
        {
            get { return _orgSpace  ?? (_orgSpace = CreateObjectSet<OrgSpace>("OrgSpace")); }
        }

        ObjectSet<Tag> _tag;
        public ObjectSet<Tag> Tag
        {
            get { return _tag  ?? (_tag = CreateObjectSet<Tag>("Tag")); }
        }

        ObjectSet<User> _user;
        public ObjectSet<User> User
        {
            get { return _user  ?? (_user = CreateObjectSet<User>("User")); }
        }

        ObjectSet<Work> _work;
        public ObjectSet<Work> Work
        {
            get { return _work  ?? (_work = CreateObjectSet<Work>("Work")); }
        }

        ObjectSet<Config> _config;
        public ObjectSet<Config> Config
        {
            get { return _config  ?? (_config = CreateObjectSet<Config>("Config")); }
        }

        ObjectSet<WorkTarget> _workTarget;
        public ObjectSet<WorkTarget> WorkTarget
        {
            // Same lazy pattern as the other sets; adding a set needs a field, a property and an
            // entity set name that exists in the model.
            get { return _workTarget  ?? (_workTarget = CreateObjectSet<WorkTarget>("WorkTarget")); }
        }

        #endregion

    }
}
