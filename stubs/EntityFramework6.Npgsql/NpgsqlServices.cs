// Stand-in for EntityFramework6.Npgsql: the EF6 provider services for PostgreSQL over Npgsql.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text;

namespace Npgsql
{
    /// <summary>
    /// Registered in the config file: entityFramework/providers (invariant name "Npgsql") and
    /// system.data/DbProviderFactories (Npgsql.NpgsqlFactory).
    /// </summary>
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            command.CommandText = new SqlGenerator(commandTree is DbQueryCommandTree ? null : command).Generate(commandTree);
            foreach (var p in commandTree.Parameters)
                command.Parameters.Add(new NpgsqlParameter(p.Key, SqlGenerator.DbType(p.Value)));
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "9.5";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return NpgsqlProviderManifest.Instance;
        }

        /// <summary>
        /// Creates each table with its primary key when missing, then adds every column that is
        /// missing, so two models that share tables leave the union of their columns. NOT NULL
        /// value columns get a zero default, so a model that lacks a column can still insert.
        /// </summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var sql = new StringBuilder();
            foreach (var set in storeItemCollection.GetItems<EntityContainer>().SelectMany(c => c.BaseEntitySets.OfType<EntitySet>()))
            {
                var table = SqlGenerator.Q(set.Table ?? set.Name);
                var keys = set.ElementType.KeyProperties;
                sql.Append("CREATE TABLE IF NOT EXISTS ").Append(table).Append(" (")
                    .Append(string.Join(", ", keys.Select(k => SqlGenerator.Q(k.Name) + " " + SqlGenerator.TypeName(k.TypeUsage) + " NOT NULL")))
                    .Append(", PRIMARY KEY (").Append(string.Join(", ", keys.Select(k => SqlGenerator.Q(k.Name)))).Append("));\n");
                foreach (var p in set.ElementType.Properties)
                {
                    sql.Append("ALTER TABLE ").Append(table).Append(" ADD COLUMN IF NOT EXISTS ")
                        .Append(SqlGenerator.Q(p.Name)).Append(" ").Append(SqlGenerator.TypeName(p.TypeUsage));
                    if (!p.Nullable) sql.Append(" NOT NULL DEFAULT ").Append(Zero(((PrimitiveType)p.TypeUsage.EdmType).PrimitiveTypeKind));
                    sql.Append(";\n");
                }
            }
            return sql.ToString();
        }

        static string Zero(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Boolean: return "FALSE";
                case PrimitiveTypeKind.String: return "''";
                case PrimitiveTypeKind.Binary: return "''";
                case PrimitiveTypeKind.DateTime: return "'0001-01-01'";
                case PrimitiveTypeKind.Guid: return "'00000000-0000-0000-0000-000000000000'";
                default: return "0";
            }
        }
    }
}
