// Stand-in for EntityFramework6.Npgsql: the provider manifest (PostgreSQL store types and their EDM types).
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace Npgsql
{
    internal class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public static readonly NpgsqlProviderManifest Instance = new NpgsqlProviderManifest();

        /// <summary>
        /// Only these store types exist in this stub; the EF6 Npgsql provider also maps date, time,
        /// interval, timestamptz and more.
        /// </summary>
        const string Xml = @"<ProviderManifest Namespace=""Npgsql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
<Type Name=""bool"" PrimitiveTypeKind=""Boolean"" /><Type Name=""int2"" PrimitiveTypeKind=""Int16"" /><Type Name=""int4"" PrimitiveTypeKind=""Int32"" />
<Type Name=""int8"" PrimitiveTypeKind=""Int64"" /><Type Name=""float4"" PrimitiveTypeKind=""Single"" /><Type Name=""float8"" PrimitiveTypeKind=""Double"" />
<Type Name=""numeric"" PrimitiveTypeKind=""Decimal""><FacetDescriptions><Precision Minimum=""1"" Maximum=""1000"" DefaultValue=""19"" Constant=""false"" /><Scale Minimum=""0"" Maximum=""1000"" DefaultValue=""4"" Constant=""false"" /></FacetDescriptions></Type>
<Type Name=""text"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength DefaultValue=""1073741823"" Constant=""true"" /><Unicode DefaultValue=""true"" Constant=""true"" /><FixedLength DefaultValue=""false"" Constant=""true"" /></FacetDescriptions></Type>
<Type Name=""varchar"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength Minimum=""1"" Maximum=""10485760"" DefaultValue=""10485760"" Constant=""false"" /><Unicode DefaultValue=""true"" Constant=""true"" /><FixedLength DefaultValue=""false"" Constant=""true"" /></FacetDescriptions></Type>
<Type Name=""timestamp"" PrimitiveTypeKind=""DateTime""><FacetDescriptions><Precision Minimum=""0"" Maximum=""6"" DefaultValue=""6"" Constant=""false"" /></FacetDescriptions></Type><Type Name=""uuid"" PrimitiveTypeKind=""Guid"" />
<Type Name=""bytea"" PrimitiveTypeKind=""Binary""><FacetDescriptions><MaxLength DefaultValue=""2147483647"" Constant=""true"" /><FixedLength DefaultValue=""false"" Constant=""true"" /></FacetDescriptions></Type>
</Types></ProviderManifest>";

        NpgsqlProviderManifest() : base(XmlReader.Create(new StringReader(Xml))) { }

        PrimitiveType Store(string name)
        {
            return StoreTypeNameToStorePrimitiveType[name];
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            Facet f;
            if (storeType.EdmType.Name == "varchar" && storeType.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null)
                return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)f.Value);
            if (edm.PrimitiveTypeKind == PrimitiveTypeKind.String)
                return TypeUsage.CreateStringTypeUsage(edm, true, false);
            if (edm.PrimitiveTypeKind == PrimitiveTypeKind.Binary)
                return TypeUsage.CreateBinaryTypeUsage(edm, false);
            return TypeUsage.CreateDefaultTypeUsage(edm);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            Facet f;
            switch (kind)
            {
                case PrimitiveTypeKind.String:
                    if (edmType.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null)
                        return TypeUsage.CreateStringTypeUsage(Store("varchar"), true, false, (int)f.Value);
                    return TypeUsage.CreateDefaultTypeUsage(Store("text"));
                case PrimitiveTypeKind.Decimal:
                    Facet p, s;
                    if (edmType.Facets.TryGetValue("Precision", false, out p) && p.Value != null && edmType.Facets.TryGetValue("Scale", false, out s) && s.Value != null)
                        return TypeUsage.CreateDecimalTypeUsage(Store("numeric"), (byte)p.Value, (byte)s.Value);
                    return TypeUsage.CreateDefaultTypeUsage(Store("numeric"));
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(Store("bool"));
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(Store("int2"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(Store("int4"));
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(Store("int8"));
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(Store("float4"));
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(Store("float8"));
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDefaultTypeUsage(Store("timestamp"));
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(Store("uuid"));
                case PrimitiveTypeKind.Binary: return TypeUsage.CreateDefaultTypeUsage(Store("bytea"));
            }
            throw new ProviderIncompatibleException("PostgreSQL: no store type for " + kind);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every informationType throws here, unlike the EF6 Npgsql provider, which returns its
            // store schema definition and mapping.
            throw new ProviderIncompatibleException("PostgreSQL: no " + informationType);
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '\\';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }
    }
}
