// Stands in for Microsoft SQL Server: a command that takes the SqlParameter objects the service
// passes (or any other DbParameter), copies them into SQLite parameters and runs the T-SQL text
// rewritten for SQLite (see SqlServerDialect) when it executes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Hierarchy;
using System.Data.SQLite;
using System.Linq;

namespace SqlServerStandIn
{
    public sealed class SqlServerCommand : DbCommand, ICloneable
    {
        private readonly SQLiteCommand inner;
        private readonly SqlServerParameterCollection parameters = new SqlServerParameterCollection();
        private SqlServerConnection connection;

        internal SqlServerCommand(SQLiteCommand inner)
        {
            this.inner = inner;
            CommandText = inner.CommandText;
            CommandType = inner.CommandType;
            foreach (DbParameter parameter in inner.Parameters)
                parameters.Add(parameter);
            inner.Parameters.Clear();
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbConnection DbConnection
        {
            get => connection;
            set => connection = (SqlServerConnection)value;
        }

        public override void Cancel() => inner.Cancel();
        /// <summary>
        /// This stub's Prepare does nothing, whereas SqlCommand.Prepare creates a prepared version
        /// of the command on the server.
        /// </summary>
        public override void Prepare() { }
        /// <summary>
        /// Gives a SQLiteParameter, unlike SqlCommand.CreateParameter, which gives a SqlParameter.
        /// </summary>
        protected override DbParameter CreateDbParameter() => new SQLiteParameter();

        public override int ExecuteNonQuery() => Prepared().ExecuteNonQuery();
        public override object ExecuteScalar() => Prepared().ExecuteScalar();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SqlServerDataReader(Prepared().ExecuteReader(behavior));

        public object Clone()
        {
            var clone = new SqlServerCommand(new SQLiteCommand())
            {
                CommandText = CommandText,
                CommandType = CommandType,
                CommandTimeout = CommandTimeout,
                connection = connection,
                DbTransaction = DbTransaction
            };
            foreach (DbParameter parameter in parameters)
                clone.parameters.Add(((ICloneable)parameter).Clone());
            return clone;
        }

        private SQLiteCommand Prepared()
        {
            inner.CommandText = SqlServerDialect.Rewrite(CommandText);
            inner.CommandType = CommandType;
            inner.CommandTimeout = CommandTimeout;
            inner.Connection = connection?.Inner;
            inner.Transaction = (DbTransaction as SqlServerTransaction)?.Inner;
            inner.Parameters.Clear();
            foreach (DbParameter parameter in parameters)
            {
                var name = parameter.ParameterName;
                if (!string.IsNullOrEmpty(name) && "@:$".IndexOf(name[0]) < 0)
                    name = "@" + name;
                var value = parameter.Value is HierarchyId hierarchyId ? hierarchyId.ToString() : parameter.Value;
                // A null Value is sent here as DBNull, whereas SqlClient treats a null Value as a
                // parameter that was not supplied. Output values are never copied back into the
                // caller's parameters, which SqlCommand does after it executes.
                inner.Parameters.Add(new SQLiteParameter(name, parameter.DbType) { Value = value ?? DBNull.Value, Direction = parameter.Direction });
            }
            return inner;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlServerParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count => items.Count;
        public override object SyncRoot => ((ICollection)items).SyncRoot;

        public override int Add(object value)
        {
            // Takes any DbParameter. SqlParameterCollection accepts only SqlParameter objects and
            // throws for other types.
            items.Add((DbParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
                Add(value);
        }

        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        public override int IndexOf(object value) => items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => items.FindIndex(p => Normalize(p.ParameterName) == Normalize(parameterName));
        public override void Insert(int index, object value) => items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = value;

        private static string Normalize(string name) => name?.TrimStart('@', ':', '$');
    }
}
