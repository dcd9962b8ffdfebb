/*
 * Exposes the typed entity sets and the store-function stubs of an Entity Framework ObjectContext
 * bound to the BoxDataEntities container. Each constructor first gets an EntityConnection, either
 * from Model.Connect for a string or directly from the caller. It hands that connection, with
 * ContainerName, to the ObjectContext base and then turns lazy loading on. Every entity-set
 * property is created on first read through CreateObjectSet and cached in its private field, so
 * later reads on the same context return the same ObjectSet. The three static EdmFunction methods
 * act only as markers inside LINQ to Entities queries, where EF maps them to store functions.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Xml.Serialization;
using System.Reflection;

namespace Lanrotec.Box.Data
{
    public partial class BoxDataEntities : ObjectContext
    {
        /// <summary>
        /// The parameterless constructor passes this value unchanged to Model.Connect to obtain its
        /// connection.
        /// </summary>
        public const string ConnectionString = "name=BoxDataEntities";
        /// <summary>
        /// Every constructor gives this to the ObjectContext base as the default container, and
        /// each CreateObjectSet call below resolves its entity set name inside it, so this value
        /// must match the container name in the model.
        /// </summary>
        public const string ContainerName = "BoxDataEntities";
    
        #region Constructors
    
        /// <summary>
        /// Builds its connection from the ConnectionString constant via Model.Connect and then
        /// enables lazy loading, so virtual navigation properties such as Department.lanrotec_Org
        /// can be filled on first access rather than needing an explicit Include.
        /// </summary>
        public BoxDataEntities()
            : base(Model.Connect(ConnectionString), ContainerName)
        {ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Takes a full connection string, for example ConnectionFormat filled in with a provider
        /// connection string, and passes it through Model.Connect; lazy loading is switched on
        /// exactly as in the parameterless constructor.
        /// </summary>
        public BoxDataEntities(string connectionString)
            : base(Model.Connect(connectionString), ContainerName)
        {ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Uses the caller's EntityConnection as given and skips Model.Connect, so the caller must
        /// build that connection itself; lazy loading is enabled the same way as in the other
        /// constructors.
        /// </summary>
        public BoxDataEntities(EntityConnection connection)
            : base(connection, ContainerName)
        {ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion

        /// <summary>
        /// Backing fields for the entity-set properties below; each stays null until its property
        /// is first read, so a set is never created on a context that does not use it.
        /// </summary>
        private ObjectSet<File> _file;
        private ObjectSet<Space> _space;
        private ObjectSet<Store> _store;
        private ObjectSet<SpaceFileEx> _spaceFileEx;
        private ObjectSet<TagGroup> _tagGroup;
        private ObjectSet<OrgSpaceSize> _orgSpaceSize;
        private ObjectSet<RoleSpaceSize> _roleSpaceSize;
        private ObjectSet<WorkAttachment> _workAttachment;
        private ObjectSet<UserSpace> _userSpace;
        private ObjectSet<OrgSpace> _orgSpace;
        private ObjectSet<Tag> _tag;
        private ObjectSet<Work> _work;
        private ObjectSet<Config> _config;
        private ObjectSet<WorkTarget> _workTarget;
        private ObjectSet<MailLog> _mailLog;
        private ObjectSet<Share> _share;
        private ObjectSet<ShareFile> _shareFile;
        private ObjectSet<SpaceFile> _spaceFile;
        private ObjectSet<ShareTarget> _shareTarget;
        private ObjectSet<SuperEx> _superEx;
        private ObjectSet<Function> _function;
        private ObjectSet<Module> _module;
        private ObjectSet<Plugin> _plugin;
        private ObjectSet<Role> _role;
        private ObjectSet<RoleFunction> _roleFunction;
        private ObjectSet<RoleModule> _roleModule;
        private ObjectSet<RolePlugin> _rolePlugin;
        private ObjectSet<UserRole> _userRole;
        private ObjectSet<CompressionItems> _compressionItems;
        private ObjectSet<Compression> _compression;
        private ObjectSet<UnCompression> _unCompression;
        private ObjectSet<SpaceFileRoleAuth> _spaceFileRoleAuth;
        private ObjectSet<SpaceFileUserAuth> _spaceFileUserAuth;
        private ObjectSet<SpaceFileDepartmentAuth> _spaceFileDepartmentAuth;
        private ObjectSet<Org> _org;
        private ObjectSet<Comment> _comment;
        private ObjectSet<Log> _log;
        private ObjectSet<Shortcuts> _shortcuts;
        private ObjectSet<User> _user;
        private ObjectSet<AccessSystem> _accessSystem;
        private ObjectSet<SystemClient> _systemClient;
        private ObjectSet<SystemClientUser> _systemClientUser;
        private ObjectSet<Department> _department;
        private ObjectSet<SMS> _sMS;
        private ObjectSet<ShareVisitLog> _shareVisitLog;
        private ObjectSet<FetchCode> _fetchCode;
        private ObjectSet<DepartmentSpace> _departmentSpace;
        private ObjectSet<DepartmentFolder> _departmentFolder;
        private ObjectSet<OnlineApp> _onlineApp;

        /// <summary>
        /// Every set property follows this pattern: the null-coalescing assignment creates the
        /// ObjectSet once, using the entity set name ("File" here), and later reads return the
        /// cached instance. The string must name a set in the ContainerName container.
        /// </summary>
        public ObjectSet<File> File
        {
            get { return _file  ?? (_file = CreateObjectSet<File>("File")); }
        }

        public ObjectSet<Space> Space
        {
            get { return _space  ?? (_space = CreateObjectSet<Space>("Space")); }
        }

        public ObjectSet<Store> Store
        {
            // A Store reaches its File rows through Store.fBox_File, whose fixup sets or clears
            // each File's fBox_Store whenever items are added to or removed from that collection
            // in memory.
            get { return _store  ?? (_store = CreateObjectSet<Store>("Store")); }
        }

        public ObjectSet<SpaceFileEx> SpaceFileEx
        {
            // Rows here pair a Type, such as SpaceFileEx.TagsType or SummaryType, with a Value,
            // and link to a SpaceFile through SpaceFileId.
            get { return _spaceFileEx  ?? (_spaceFileEx = CreateObjectSet<SpaceFileEx>("SpaceFileEx")); }
        }

        public ObjectSet<TagGroup> TagGroup
        {
            get { return _tagGroup  ?? (_tagGroup = CreateObjectSet<TagGroup>("TagGroup")); }
        }

        public ObjectSet<OrgSpaceSize> OrgSpaceSize
        {
            get { return _orgSpaceSize  ?? (_orgSpaceSize = CreateObjectSet<OrgSpaceSize>("OrgSpaceSize")); }
        }

        public ObjectSet<RoleSpaceSize> RoleSpaceSize
        {
            get { return _roleSpaceSize  ?? (_roleSpaceSize = CreateObjectSet<RoleSpaceSize>("RoleSpaceSize")); }
        }

        public ObjectSet<WorkAttachment> WorkAttachment
        {
            get { return _workAttachment  ?? (_workAttachment = CreateObjectSet<WorkAttachment>("WorkAttachment")); }
        }

        public ObjectSet<UserSpace> UserSpace
        {
            get { return _userSpace  ?? (_userSpace = CreateObjectSet<UserSpace>("UserSpace")); }
        }

        public ObjectSet<OrgSpace> OrgSpace
        {
            get { return _orgSpace  ?? (_orgSpace = CreateObjectSet<OrgSpace>("OrgSpace")); }
        }

        public ObjectSet<Tag> Tag
        {
            get { return _tag  ?? (_tag = CreateObjectSet<Tag>("Tag")); }
        }

        public ObjectSet<Work> Work
        {
            get { return _work  ?? (_work = CreateObjectSet<Work>("Work")); }
        }

        public ObjectSet<Config> Config
        {
            get { return _config  ?? (_config = CreateObjectSet<Config>("Config")); }
        }

        public ObjectSet<WorkTarget> WorkTarget
        {
            get { return _workTarget  ?? (_workTarget = CreateObjectSet<WorkTarget>("WorkTarget")); }
        }

        public ObjectSet<MailLog> MailLog
        {
            get { return _mailLog  ?? (_mailLog = CreateObjectSet<MailLog>("MailLog")); }
        }

        public ObjectSet<Share> Share
        {
            get { return _share  ?? (_share = CreateObjectSet<Share>("Share")); }
        }

        public ObjectSet<ShareFile> ShareFile
        {
            get { return _shareFile  ?? (_shareFile = CreateObjectSet<ShareFile>("ShareFile")); }
        }

        public ObjectSet<SpaceFile> SpaceFile
        {
            get { return _spaceFile  ?? (_spaceFile = CreateObjectSet<SpaceFile>("SpaceFile")); }
        }

        public ObjectSet<ShareTarget> ShareTarget
        {
            // ShareTarget rows point at their Share by matching FetchCode rather than by Id; see
            // ShareTarget.FetchCode.
            get { return _shareTarget  ?? (_shareTarget = CreateObjectSet<ShareTarget>("ShareTarget")); }
        }

        public ObjectSet<SuperEx> SuperEx
        {
            get { return _superEx  ?? (_superEx = CreateObjectSet<SuperEx>("SuperEx")); }
        }

        public ObjectSet<Function> Function
        {
            get { return _function  ?? (_function = CreateObjectSet<Function>("Function")); }
        }

        public ObjectSet<Module> Module
        {
            get { return _module  ?? (_module = CreateObjectSet<Module>("Module")); }
        }

        public ObjectSet<Plugin> Plugin
        {
            get { return _plugin  ?? (_plugin = CreateObjectSet<Plugin>("Plugin")); }
        }

        public ObjectSet<Role> Role
        {
            get { return _role  ?? (_role = CreateObjectSet<Role>("Role")); }
        }

        public ObjectSet<RoleFunction> RoleFunction
        {
            get { return _roleFunction  ?? (_roleFunction = CreateObjectSet<RoleFunction>("RoleFunction")); }
        }

        public ObjectSet<RoleModule> RoleModule
        {
            get { return _roleModule  ?? (_roleModule = CreateObjectSet<RoleModule>("RoleModule")); }
        }

        public ObjectSet<RolePlugin> RolePlugin
        {
            get { return _rolePlugin  ?? (_rolePlugin = CreateObjectSet<RolePlugin>("RolePlugin")); }
        }

        public ObjectSet<UserRole> UserRole
        {
            // UserRole rows point at a Role through RoleId; setting UserRole.lanrotec_Role copies
            // the Role's Id into RoleId and adds the row to Role.lanrotec_UserRole.
            get { return _userRole  ?? (_userRole = CreateObjectSet<UserRole>("UserRole")); }
        }

        public ObjectSet<CompressionItems> CompressionItems
        {
            // A Compression owns its CompressionItems through Compression.fBox_CompressionItems,
            // and adding an item there sets that item's fBox_Compression.
            get { return _compressionItems  ?? (_compressionItems = CreateObjectSet<CompressionItems>("CompressionItems")); }
        }

        public ObjectSet<Compression> Compression
        {
            get { return _compression  ?? (_compression = CreateObjectSet<Compression>("Compression")); }
        }

        public ObjectSet<UnCompression> UnCompression
        {
            get { return _unCompression  ?? (_unCompression = CreateObjectSet<UnCompression>("UnCompression")); }
        }

        public ObjectSet<SpaceFileRoleAuth> SpaceFileRoleAuth
        {
            get { return _spaceFileRoleAuth  ?? (_spaceFileRoleAuth = CreateObjectSet<SpaceFileRoleAuth>("SpaceFileRoleAuth")); }
        }

        public ObjectSet<SpaceFileUserAuth> SpaceFileUserAuth
        {
            get { return _spaceFileUserAuth  ?? (_spaceFileUserAuth = CreateObjectSet<SpaceFileUserAuth>("SpaceFileUserAuth")); }
        }

        public ObjectSet<SpaceFileDepartmentAuth> SpaceFileDepartmentAuth
        {
            // Each row pairs a SpaceFileId with a DepartmentId and an integer ACL, like the role
            // and user variants above.
            get { return _spaceFileDepartmentAuth  ?? (_spaceFileDepartmentAuth = CreateObjectSet<SpaceFileDepartmentAuth>("SpaceFileDepartmentAuth")); }
        }

        public ObjectSet<Org> Org
        {
            // Org.lanrotec_Department is the collection that Department's fixup adds to or removes
            // from whenever a Department's lanrotec_Org changes.
            get { return _org  ?? (_org = CreateObjectSet<Org>("Org")); }
        }

        public ObjectSet<Comment> Comment
        {
            get { return _comment  ?? (_comment = CreateObjectSet<Comment>("Comment")); }
        }

        public ObjectSet<Log> Log
        {
            get { return _log  ?? (_log = CreateObjectSet<Log>("Log")); }
        }

        public ObjectSet<Shortcuts> Shortcuts
        {
            get { return _shortcuts  ?? (_shortcuts = CreateObjectSet<Shortcuts>("Shortcuts")); }
        }

        public ObjectSet<User> User
        {
            get { return _user  ?? (_user = CreateObjectSet<User>("User")); }
        }

        public ObjectSet<AccessSystem> AccessSystem
        {
            get { return _accessSystem  ?? (_accessSystem = CreateObjectSet<AccessSystem>("AccessSystem")); }
        }

        public ObjectSet<SystemClient> SystemClient
        {
            get { return _systemClient  ?? (_systemClient = CreateObjectSet<SystemClient>("SystemClient")); }
        }

        public ObjectSet<SystemClientUser> SystemClientUser
        {
            get { return _systemClientUser  ?? (_systemClientUser = CreateObjectSet<SystemClientUser>("SystemClientUser")); }
        }

        public ObjectSet<Department> Department
        {
            // Departments form a tree through ParentId and belong to an Org through OrgId, and the
            // Department class keeps both ids in step with its navigation properties.
            get { return _department  ?? (_department = CreateObjectSet<Department>("Department")); }
        }

        public ObjectSet<SMS> SMS
        {
            get { return _sMS  ?? (_sMS = CreateObjectSet<SMS>("SMS")); }
        }

        public ObjectSet<ShareVisitLog> ShareVisitLog
        {
            get { return _shareVisitLog  ?? (_shareVisitLog = CreateObjectSet<ShareVisitLog>("ShareVisitLog")); }
        }

        public ObjectSet<FetchCode> FetchCode
        {
            get { return _fetchCode  ?? (_fetchCode = CreateObjectSet<FetchCode>("FetchCode")); }
        }

        public ObjectSet<DepartmentSpace> DepartmentSpace
        {
            get { return _departmentSpace  ?? (_departmentSpace = CreateObjectSet<DepartmentSpace>("DepartmentSpace")); }
        }

        public ObjectSet<DepartmentFolder> DepartmentFolder
        {
            get { return _departmentFolder  ?? (_departmentFolder = CreateObjectSet<DepartmentFolder>("DepartmentFolder")); }
        }

        public ObjectSet<OnlineApp> OnlineApp
        {
            get { return _onlineApp  ?? (_onlineApp = CreateObjectSet<OnlineApp>("OnlineApp")); }
        }

        /// <summary>
        /// Marker for the store function fBox_GetSpaceFileUserACL: inside a LINQ to Entities query
        /// over this context, EF translates the call into that function with the two ids. Outside a
        /// query the body runs and throws.
        /// </summary>
        [EdmFunction("Lanrotec.BoxModel.Store", "fBox_GetSpaceFileUserACL")]
        public static string GetSpaceFileUserACL(string spaceFileId, string userId)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        /// <summary>
        /// Same marker pattern for fBox_CheckSpaceFileUserACL, which returns a bool for the file,
        /// user and checkAcl arguments and has meaning only inside a translated query.
        /// </summary>
        [EdmFunction("Lanrotec.BoxModel.Store", "fBox_CheckSpaceFileUserACL")]
        public static bool CheckSpaceFileUserACL(string spaceFileId, string userId, int checkAcl)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        /// <summary>
        /// Marker for fBox_IsChildren, taking a parent id and a child id; like the two methods
        /// above, it can only be used in a query that EF translates.
        /// </summary>
        [EdmFunction("Lanrotec.BoxModel.Store", "fBox_IsChildren")]
        public static bool IsChildren(string parentId, string childId)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        /// <summary>
        /// Format with a plain PostgreSQL connection string as {0} to get an entity connection
        /// string for the string constructor. Any double quotes inside the argument would break the
        /// quoted provider connection string. The model is built in code (BoxDataEntities.Model.cs).
        /// </summary>
        public  static string ConnectionFormat = "provider=Npgsql;provider connection string=\"{0}\"";
    }
}
