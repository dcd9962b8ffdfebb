using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Reflection;

namespace Lanrotec.Core
{
    /// <summary>
    /// 由实体类在代码中生成的模型（一个 ObjectContext 类一个）：集合名 = 表名 = 类名，容器名为上下文传入的名称。
    /// 模型只编译一次；连接串取自配置，其 providerName 指出数据库提供程序。
    /// </summary>
    public class DataModel
    {
        private readonly Type contextType;
        private readonly string defaultConnectionString;
        private readonly string containerName;
        private readonly Action<DbModelBuilder> configure;
        /// <summary>
        /// Built on the first Connect and shared by every later connection of this model.
        /// </summary>
        private MetadataWorkspace workspace;

        /// <param name="contextType">其 ObjectSet&lt;T&gt; 属性的 T 都是实体</param>
        /// <param name="configure">键与关系</param>
        public DataModel(Type contextType, string defaultConnectionString, string containerName, Action<DbModelBuilder> configure)
        {
            this.contextType = contextType;
            this.defaultConnectionString = defaultConnectionString;
            this.containerName = containerName;
            this.configure = configure;
        }

        /// <summary>
        /// 默认连接串在当前线程有本模型未完成的事务时用事务的连接；否则新建连接。
        /// </summary>
        /// <param name="connectionString">"name=配置名"，或 "provider=...;provider connection string=..."</param>
        public EntityConnection Connect(string connectionString)
        {
            var tran = DataTransaction<EntityConnection>.Transaction;
            // The transaction's connection is reused only for the default connection string and
            // the same workspace instance. Any other string gets a new connection outside the
            // transaction.
            if (connectionString == defaultConnectionString && tran != null && tran.DBConnection.GetMetadataWorkspace() == workspace)
                return tran.DBConnection;
            var builder = new EntityConnectionStringBuilder(connectionString);
            string provider = builder.Provider, providerConnectionString = builder.ProviderConnectionString;
            // A "name=" string takes provider and connection string from that config entry, so the
            // entry must exist.
            if (!string.IsNullOrEmpty(builder.Name))
            {
                var setting = ConfigurationManager.ConnectionStrings[builder.Name];
                provider = setting.ProviderName;
                providerConnectionString = setting.ConnectionString;
            }
            var store = DbProviderFactories.GetFactory(provider).CreateConnection();
            store.ConnectionString = providerConnectionString;
            // The lock makes concurrent first calls build the workspace once.
            lock (this)
            {
                // The first caller's store connection decides the provider details used by every
                // later connection.
                if (workspace == null) workspace = Build(store);
            }
            // true: the EntityConnection owns the store connection and closes it when disposed.
            return new EntityConnection(workspace, store, true);
        }

        private MetadataWorkspace Build(DbConnection store)
        {
            var builder = new DbModelBuilder();
            // Without these, names would be pluralized (User becomes Users) and one-to-many
            // deletes would cascade.
            builder.Conventions.Remove<PluralizingEntitySetNameConvention>();
            builder.Conventions.Remove<PluralizingTableNameConvention>();
            builder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            // EF 只为 DbContext 设容器名，其约定的构造函数不公开
            builder.Conventions.Add((IConvention)Activator.CreateInstance(typeof(ModelContainerConvention),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { containerName }, null));
            // Only public properties of type ObjectSet<T> register entities.
            foreach (var p in contextType.GetProperties())
            {
                if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ObjectSet<>))
                    builder.RegisterEntityType(p.PropertyType.GetGenericArguments()[0]);
            }
            // Runs after registration so keys and relations can refer to every entity.
            configure(builder);
            return builder.Build(store).Compile().CreateObjectContext<ObjectContext>(store).MetadataWorkspace;
        }
    }
}
