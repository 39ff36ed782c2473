// Stands in for Microsoft SQL Server's EF6 provider services: hands SQL generation to the
// unchanged SQLite EF6 provider and wraps its commands in SqlServerCommand.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace SqlServerStandIn
{
    public sealed class SqlServerProviderServices : DbProviderServices
    {
        public static readonly SqlServerProviderServices Instance = new SqlServerProviderServices();

        internal static readonly DbProviderServices Sqlite =
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var definition = Sqlite.CreateCommandDefinition(((SqlServerProviderManifest)providerManifest).Sqlite, commandTree);
            return CreateCommandDefinition(new SqlServerCommand((SQLiteCommand)definition.CreateCommand()));
        }

        /// <summary>
        /// Hands back the connection string itself, whereas SQL Server's provider services return a
        /// server version token.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => connection.ConnectionString;

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new SqlServerProviderManifest(manifestToken);
    }
}
