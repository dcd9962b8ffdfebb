/*
 * Opens the Entity Framework ObjectContext for the base data model and exposes one ObjectSet per
 * entity set, from Config to Log. The three constructors differ only in how the EntityConnection
 * is obtained. A configured name or a supplied string goes through Model.Connect, while a ready
 * connection is handed straight to the base class. Each set property builds its ObjectSet on first
 * read and caches it in a private field, so repeated reads on one context return the same set
 * instance.
 */
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.EntityClient;

namespace Lanrotec.BaseCenter.Data
{
    /// <summary>
    /// Object context for the model. Every constructor turns lazy loading on, so navigation
    /// properties load on first access while the context is still open, and makes == null in
    /// queries mean what it means in C# (a null value equals a null column).
    /// </summary>
    public partial class BaseDataEntities : ObjectContext
    {
        #region 构造函数

        /// <summary>
        /// Default connection reference in EntityClient's name= form, which names an entry in the
        /// application configuration rather than holding the connection details itself.
        /// </summary>
        public const string ConnectionString = "name=BaseDataEntities";
        /// <summary>
        /// Entity container name passed to every base constructor; it must match the container in
        /// the model metadata, since the unqualified set names given to CreateObjectSet resolve
        /// inside it.
        /// </summary>
        public const string ContainerName = "BaseDataEntities";

        /// <summary>
        /// Format for an EntityClient connection string. {0} takes the plain PostgreSQL connection
        /// string, and quotes inside it would end the quoted value.
        /// </summary>
        public static string ConnectionFormat = "provider=Npgsql;provider connection string=\"{0}\""; 
        #region 构造函数

        public BaseDataEntities()
            : base(Model.Connect(ConnectionString), ContainerName)
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            this.ContextOptions.UseCSharpNullComparisonBehavior = true;
        }
        /// <summary>
        /// Takes any string Model.Connect accepts, including the name= form the parameterless
        /// constructor uses, and still binds to the same container.
        /// </summary>
        public BaseDataEntities(string connectionString)
            : base(Model.Connect(connectionString), ContainerName)
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            this.ContextOptions.UseCSharpNullComparisonBehavior = true;
        }
        /// <summary>
        /// Uses the caller's connection as it is and skips Model.Connect, so that connection must
        /// already carry the metadata and provider details.
        /// </summary>
        public BaseDataEntities(EntityConnection connection)
            : base(connection, ContainerName)
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            this.ContextOptions.UseCSharpNullComparisonBehavior = true;
        }

        #endregion
        #endregion
        #region ObjectSet 属性

        private ObjectSet<Config> _config;
        public ObjectSet<Config> Config
        {
            // Created on first read and cached. The string is the entity set name in the
            // container, and a name the model lacks makes this first read throw. Every property
            // below follows the same pattern.
            get { return _config  ?? (_config = CreateObjectSet<Config>("Config")); }
        }
        private ObjectSet<Department> _department;
        public ObjectSet<Department> Department
        {
            get { return _department  ?? (_department = CreateObjectSet<Department>("Department")); }
        }
        private ObjectSet<Function> _function;
        public ObjectSet<Function> Function
        {
            get { return _function  ?? (_function = CreateObjectSet<Function>("Function")); }
        }
        private ObjectSet<Module> _module;
        public ObjectSet<Module> Module
        {
            get { return _module  ?? (_module = CreateObjectSet<Module>("Module")); }
        }
        private ObjectSet<Plugin> _plugin;
        public ObjectSet<Plugin> Plugin
        {
            get { return _plugin  ?? (_plugin = CreateObjectSet<Plugin>("Plugin")); }
        }
        private ObjectSet<Role> _role;
        public ObjectSet<Role> Role
        {
            get { return _role  ?? (_role = CreateObjectSet<Role>("Role")); }
        }
        private ObjectSet<RoleFunction> _roleFunction;
        public ObjectSet<RoleFunction> RoleFunction
        {
            get { return _roleFunction  ?? (_roleFunction = CreateObjectSet<RoleFunction>("RoleFunction")); }
        }
        private ObjectSet<RoleModule> _roleModule;
        public ObjectSet<RoleModule> RoleModule
        {
            get { return _roleModule  ?? (_roleModule = CreateObjectSet<RoleModule>("RoleModule")); }
        }
        private ObjectSet<UserRole> _userRole;
        public ObjectSet<UserRole> UserRole
        {
            get { return _userRole  ?? (_userRole = CreateObjectSet<UserRole>("UserRole")); }
        }
        private ObjectSet<RolePlugin> _rolePlugin;
        public ObjectSet<RolePlugin> RolePlugin
        {
            get { return _rolePlugin  ?? (_rolePlugin = CreateObjectSet<RolePlugin>("RolePlugin")); }
        }
        private ObjectSet<Org> _org;
        public ObjectSet<Org> Org
        {
            get { return _org  ?? (_org = CreateObjectSet<Org>("Org")); }
        }
        private ObjectSet<User> _user;
        public ObjectSet<User> User
        {
            get { return _user  ?? (_user = CreateObjectSet<User>("User")); }
        }
        private ObjectSet<Connector> _connector;
        public ObjectSet<Connector> Connector
        {
            get { return _connector  ?? (_connector = CreateObjectSet<Connector>("Connector")); }
        }
        private ObjectSet<Log> _log;
        public ObjectSet<Log> Log
        {
            get { return _log  ?? (_log = CreateObjectSet<Log>("Log")); }
        }

        #endregion


    }
}
