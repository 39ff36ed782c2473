// Stands in for Microsoft SQL Server's EF6 provider manifest: the SQLite EF6 manifest (built
// through the four-argument SQLiteConnection.ParseConnectionString that System.Data.SQLite 2.0.4
// has) plus the SQL Server store types the model names: "hierarchyid" (kept in SQLite as a text
// path) and "datetime2" (as SQLite's datetime).
using System.Collections.Generic;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;

namespace SqlServerStandIn
{
    public sealed class SqlServerProviderManifest : DbXmlEnabledProviderManifest
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private const string HierarchyIdStoreType = "hierarchyid";
        private const string DateTime2StoreType = "datetime2";

        internal DbProviderManifest Sqlite { get; }

        /// <summary>
        /// The token is read as a SQLite connection string, whereas SQL Server's own manifest takes
        /// a server version token and rejects any other.
        /// </summary>
        public SqlServerProviderManifest(string manifestToken)
            : base(ManifestWithHierarchyId())
        {
            Sqlite = CreateSqliteManifest(manifestToken);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            switch (storeType.EdmType.Name)
            {
                case HierarchyIdStoreType:
                    return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.HierarchyId));
                case DateTime2StoreType:
                    return TypeUsage.CreateDateTimeTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.DateTime), null);
                default:
                    return Sqlite.GetEdmType(storeType);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            return edmType.EdmType is PrimitiveType primitiveType && primitiveType.PrimitiveTypeKind == PrimitiveTypeKind.HierarchyId
                ? TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[HierarchyIdStoreType])
                : OwnStoreType(Sqlite.GetStoreType(edmType));
        }

        /// <summary>The same store type and facets, taken from this manifest's own types.</summary>
        private TypeUsage OwnStoreType(TypeUsage sqliteType)
        {
            var type = StoreTypeNameToStorePrimitiveType[sqliteType.EdmType.Name];
            var facets = sqliteType.Facets;
            object Facet(string name) => facets.TryGetValue(name, false, out var facet) && !facet.IsUnbounded ? facet.Value : null;
            switch (type.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    return Facet("MaxLength") is int length
                        ? TypeUsage.CreateStringTypeUsage(type, (bool)Facet("Unicode"), (bool)Facet("FixedLength"), length)
                        : TypeUsage.CreateStringTypeUsage(type, (bool)Facet("Unicode"), (bool)Facet("FixedLength"));
                case PrimitiveTypeKind.Binary:
                    return Facet("MaxLength") is int size
                        ? TypeUsage.CreateBinaryTypeUsage(type, (bool)Facet("FixedLength"), size)
                        : TypeUsage.CreateBinaryTypeUsage(type, (bool)Facet("FixedLength"));
                case PrimitiveTypeKind.Decimal:
                    return Facet("Precision") is byte precision && Facet("Scale") is byte scale
                        ? TypeUsage.CreateDecimalTypeUsage(type, precision, scale)
                        : TypeUsage.CreateDecimalTypeUsage(type);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(type);
            }
        }

        /// <summary>
        /// Store schema information, and below it LIKE escaping, come from the SQLite manifest
        /// here, not from SQL Server's own rules.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType) => Sqlite.GetInformation(informationType);

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter) => Sqlite.SupportsEscapingLikeArgument(out escapeCharacter);

        public override string EscapeLikeArgument(string argument) => Sqlite.EscapeLikeArgument(argument);

        private static System.Type SqliteManifestType =>
            typeof(SQLiteProviderFactory).Assembly.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest", true);

        private static XmlReader SqliteManifestXml() =>
            (XmlReader)SqliteManifestType.GetMethod("GetProviderManifest", Hidden).Invoke(null, null);

        private static XmlReader ManifestWithHierarchyId()
        {
            var manifest = XDocument.Load(SqliteManifestXml());
            var ns = manifest.Root.Name.Namespace;
            var types = manifest.Root.Element(ns + "Types");
            var dateTime2 = new XElement(types.Elements().Single(type => (string)type.Attribute("Name") == "datetime"));
            dateTime2.SetAttributeValue("Name", DateTime2StoreType);
            types.Add(dateTime2, new XElement(ns + "Type",
                new XAttribute("Name", HierarchyIdStoreType), new XAttribute("PrimitiveTypeKind", "HierarchyId")));
            return XmlReader.Create(new StringReader(manifest.ToString()));
        }

        private static DbProviderManifest CreateSqliteManifest(string manifestToken)
        {
            var manifest = RuntimeHelpers.GetUninitializedObject(SqliteManifestType);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(Hidden, null, new[] { typeof(XmlReader) }, null)
                .Invoke(manifest, new object[] { SqliteManifestXml() });
            var options = typeof(SQLiteConnection).GetMethod("ParseConnectionString", Hidden, null, new[] { typeof(string), typeof(bool), typeof(bool), typeof(bool) }, null)
                .Invoke(null, new object[] { manifestToken ?? "", false, true, false });
            SqliteManifestType.GetMethod("SetFromOptions", Hidden).Invoke(manifest, new[] { options });
            return (DbProviderManifest)manifest;
        }
    }
}
