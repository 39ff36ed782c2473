// Stands in for Microsoft SQL Server (EF6 provider "System.Data.SqlClient"): a code-based EF6
// configuration that sends every LiMsgContext connection string to SQLite through the stand-in.
// Selected by the application's config file: <entityFramework codeConfigurationType="SqlServerStandIn.SqlServerConfiguration, SqlServerStandIn" />
using System.Data.Entity;

namespace SqlServerStandIn
{
    public class SqlServerConfiguration : DbConfiguration
    {
        public const string ProviderInvariantName = "SqlServerStandIn";

        public SqlServerConfiguration()
        {
            SetProviderFactory(ProviderInvariantName, SqlServerFactory.Instance);
            SetProviderServices(ProviderInvariantName, SqlServerProviderServices.Instance);
            SetDefaultConnectionFactory(new SqlServerConnectionFactory());
        }
    }

    public class SqlServerConnectionFactory : System.Data.Entity.Infrastructure.IDbConnectionFactory
    {
        public System.Data.Common.DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SqlServerConnection(nameOrConnectionString);
        }
    }
}
