// Stands in for Microsoft SQL Server: the ADO.NET provider factory of the SQLite-backed stand-in.
using System.Data.Common;
using System.Data.SQLite;

namespace SqlServerStandIn
{
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection() => new SqlServerConnection();
        public override DbCommand CreateCommand() => new SqlServerCommand(new SQLiteCommand());
        public override DbParameter CreateParameter() => new SQLiteParameter();
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new SQLiteConnectionStringBuilder();
    }
}
