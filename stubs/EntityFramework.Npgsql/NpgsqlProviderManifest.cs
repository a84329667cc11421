// Stand-in for the EF6 Npgsql provider's manifest: the PostgreSQL store types and how Entity
// Framework's primitive types map onto them. The SQL Server type names the model names in
// [Column(TypeName=...)] (ntext, image, ...) are accepted as aliases of their PostgreSQL types.
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Text;
using System.Xml;

namespace Npgsql
{
    public class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public const string ProviderNamespace = "Npgsql";
        public const char LikeEscape = '~';
        const int VarcharMax = 10485760;

        public NpgsqlProviderManifest(string manifestToken) : base(CreateManifestReader())
        {
            Token = manifestToken;
        }

        public string Token { get; }

        static XmlReader CreateManifestReader()
        {
            var sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<ProviderManifest Namespace=\"" + ProviderNamespace + "\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>");
            void Type(string name, string kind, string facets = "") =>
                sb.Append($"<Type Name=\"{name}\" PrimitiveTypeKind=\"{kind}\"><FacetDescriptions>{facets}</FacetDescriptions></Type>");
            const string unboundedString = "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\"/><Unicode DefaultValue=\"true\" Constant=\"true\"/><FixedLength DefaultValue=\"false\" Constant=\"true\"/>";
            string boundedString(bool fixedLength) => $"<MaxLength Minimum=\"1\" Maximum=\"{VarcharMax}\" DefaultValue=\"{VarcharMax}\" Constant=\"false\"/><Unicode DefaultValue=\"true\" Constant=\"true\"/><FixedLength DefaultValue=\"{(fixedLength ? "true" : "false")}\" Constant=\"true\"/>";
            const string unboundedBinary = "<MaxLength DefaultValue=\"2147483647\" Constant=\"true\"/><FixedLength DefaultValue=\"false\" Constant=\"true\"/>";
            const string decimalFacets = "<Precision Minimum=\"1\" Maximum=\"1000\" DefaultValue=\"18\" Constant=\"false\"/><Scale Minimum=\"0\" Maximum=\"1000\" DefaultValue=\"2\" Constant=\"false\"/>";
            const string constantDatePrecision = "<Precision DefaultValue=\"3\" Constant=\"true\"/>";
            const string datePrecision = "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\"/>";

            Type("bool", "Boolean");
            Type("int2", "Int16");
            Type("int4", "Int32");
            Type("int8", "Int64");
            Type("float4", "Single");
            Type("float8", "Double");
            Type("numeric", "Decimal", decimalFacets);
            Type("text", "String", unboundedString);
            Type("varchar", "String", boundedString(false));
            Type("bpchar", "String", boundedString(true));
            Type("bytea", "Binary", unboundedBinary);
            Type("timestamp", "DateTime", datePrecision);
            Type("timestamptz", "DateTimeOffset", datePrecision);
            Type("date", "DateTime", constantDatePrecision);
            Type("interval", "Time", datePrecision);
            Type("uuid", "Guid");
            // SQL Server names that the model's column attributes and migrations use.
            Type("ntext", "String", unboundedString);
            Type("nvarchar", "String", boundedString(false));
            Type("image", "Binary", unboundedBinary);
            Type("varbinary", "Binary", unboundedBinary);
            Type("datetime", "DateTime", constantDatePrecision);
            Type("datetime2", "DateTime", datePrecision);
            Type("bit", "Boolean");
            Type("tinyint", "Byte");
            Type("money", "Decimal", "<Precision DefaultValue=\"19\" Constant=\"true\"/><Scale DefaultValue=\"4\" Constant=\"true\"/>");
            sb.Append("</Types></ProviderManifest>");
            return XmlReader.Create(new StringReader(sb.ToString()));
        }

        /// <summary>
        /// Every information type throws here, so this stub gives Entity Framework no store schema
        /// definition or mapping. The EF6 Npgsql provider instead returns its store schema
        /// definition and mapping for those requests.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("The Npgsql provider has no store schema for " + informationType + ".");
        }

        /// <summary>Maps a store type usage (from the model or a column) back to the EDM primitive type.</summary>
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var name = storeType.EdmType.Name.ToLowerInvariant();
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (name)
            {
                case "text":
                case "ntext":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "varchar":
                case "nvarchar":
                case "bpchar":
                    return Facet(storeType, "MaxLength", out int length)
                        ? TypeUsage.CreateStringTypeUsage(edm, true, name == "bpchar", length)
                        : TypeUsage.CreateStringTypeUsage(edm, true, name == "bpchar");
                case "bytea":
                case "image":
                case "varbinary":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "numeric":
                    return Facet(storeType, "Precision", out byte precision) && Facet(storeType, "Scale", out byte scale)
                        ? TypeUsage.CreateDecimalTypeUsage(edm, precision, scale)
                        : TypeUsage.CreateDecimalTypeUsage(edm);
                case "money":
                    return TypeUsage.CreateDecimalTypeUsage(edm, 19, 4);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        /// <summary>Chooses the PostgreSQL type for an EDM type usage with its facets.</summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            PrimitiveType Store(string name) => StoreTypeNameToStorePrimitiveType[name];
            switch (kind)
            {
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(Store("bool"));
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return TypeUsage.CreateDefaultTypeUsage(Store("int2"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(Store("int4"));
                case PrimitiveTypeKind.Int64: return TypeUsage.CreateDefaultTypeUsage(Store("int8"));
                case PrimitiveTypeKind.Single: return TypeUsage.CreateDefaultTypeUsage(Store("float4"));
                case PrimitiveTypeKind.Double: return TypeUsage.CreateDefaultTypeUsage(Store("float8"));
                case PrimitiveTypeKind.Guid: return TypeUsage.CreateDefaultTypeUsage(Store("uuid"));
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDefaultTypeUsage(Store("timestamp"));
                case PrimitiveTypeKind.DateTimeOffset: return TypeUsage.CreateDefaultTypeUsage(Store("timestamptz"));
                case PrimitiveTypeKind.Time: return TypeUsage.CreateDefaultTypeUsage(Store("interval"));
                case PrimitiveTypeKind.Binary: return TypeUsage.CreateBinaryTypeUsage(Store("bytea"), false);
                case PrimitiveTypeKind.Decimal:
                    return Facet(edmType, "Precision", out byte precision) && Facet(edmType, "Scale", out byte scale)
                        ? TypeUsage.CreateDecimalTypeUsage(Store("numeric"), precision, scale)
                        : TypeUsage.CreateDecimalTypeUsage(Store("numeric"), 18, 2);
                case PrimitiveTypeKind.String:
                    bool fixedLength = Facet(edmType, "FixedLength", out bool f) && f;
                    if (Facet(edmType, "MaxLength", out int max) && max <= VarcharMax)
                        return TypeUsage.CreateStringTypeUsage(Store(fixedLength ? "bpchar" : "varchar"), true, fixedLength, max);
                    return TypeUsage.CreateStringTypeUsage(Store("text"), true, false);
                default:
                    throw new NotSupportedException("The Npgsql provider has no store type for " + kind + ".");
            }
        }

        static bool Facet<T>(TypeUsage usage, string name, out T value)
        {
            value = default(T);
            if (usage.Facets.TryGetValue(name, false, out Facet facet) && facet.Value != null && !facet.IsUnbounded && facet.Value is T v)
            {
                value = v;
                return true;
            }
            return false;
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = LikeEscape;
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            var sb = new StringBuilder();
            foreach (var c in argument)
            {
                if (c == '%' || c == '_' || c == LikeEscape) sb.Append(LikeEscape);
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
