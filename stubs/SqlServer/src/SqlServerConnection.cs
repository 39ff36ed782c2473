// Stands in for Microsoft SQL Server: a connection to a local SQLite database. The schemas the
// service uses (data, history, config) are SQLite databases attached beside the main file
// ("x.db" -> "x.data.db", "x.history.db", "x.config.db"). A database with no tables yet gets the
// schema and seed shipped with the service (Database/schema.sql, Database/seed.sql).
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace SqlServerStandIn
{
    public sealed class SqlServerConnection : DbConnection
    {
        public static readonly string[] Schemas = { "data", "history", "config" };
        private static readonly object CreationLock = new object();

        internal SQLiteConnection Inner { get; }

        public SqlServerConnection() : this(null) { }

        public SqlServerConnection(string connectionString)
        {
            Inner = new SQLiteConnection(connectionString);
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        public override string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        /// <summary>
        /// Reports SQLite's version, not a SQL Server version string.
        /// </summary>
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        protected override DbProviderFactory DbProviderFactory => SqlServerFactory.Instance;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Close() => Inner.Close();

        public override void Open()
        {
            Inner.Open();
            SqlServerFunctions.BindTo(Inner);
            var mainFile = Inner.FileName;
            foreach (var schema in Schemas)
            {
                using (var attach = new SQLiteCommand("ATTACH DATABASE @file AS " + schema, Inner))
                {
                    attach.Parameters.AddWithValue("@file", string.IsNullOrEmpty(mainFile) ? "" : Path.ChangeExtension(mainFile, schema + ".db"));
                    attach.ExecuteNonQuery();
                }
            }
            lock (CreationLock)
            {
                using (var count = new SQLiteCommand("SELECT COUNT(*) FROM data.sqlite_master", Inner))
                {
                    if (Convert.ToInt64(count.ExecuteScalar()) != 0)
                        return;
                }
                foreach (var script in new[] { "schema.sql", "seed.sql" })
                {
                    using (var create = new SQLiteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", script)), Inner))
                        create.ExecuteNonQuery();
                }
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Isolation levels other than Serializable and ReadCommitted fall back to SQLite's
            // default here, whereas SqlConnection.BeginTransaction honours levels such as
            // RepeatableRead, Snapshot and ReadUncommitted.
            var inner = isolationLevel == IsolationLevel.Serializable || isolationLevel == IsolationLevel.ReadCommitted
                ? Inner.BeginTransaction(isolationLevel)
                : Inner.BeginTransaction();
            return new SqlServerTransaction(this, inner);
        }

        protected override DbCommand CreateDbCommand() => new SqlServerCommand(new SQLiteCommand()) { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlServerTransaction : DbTransaction
    {
        private readonly SqlServerConnection connection;
        internal SQLiteTransaction Inner { get; }

        internal SqlServerTransaction(SqlServerConnection connection, SQLiteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
