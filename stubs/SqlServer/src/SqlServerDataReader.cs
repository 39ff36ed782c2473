// Stands in for Microsoft SQL Server: reads SQLite results as SQL Server would hand them over;
// columns declared "hierarchyid" hold text paths ("/1/2/") and are read as HierarchyId.
using System;
using System.Collections;
using System.Data.Common;
using System.Data.Entity.Hierarchy;
using System.Data.SQLite;

namespace SqlServerStandIn
{
    public sealed class SqlServerDataReader : DbDataReader
    {
        private readonly SQLiteDataReader inner;

        internal SqlServerDataReader(SQLiteDataReader inner)
        {
            this.inner = inner;
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;

        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);
        /// <summary>
        /// Reports System.Data.Entity.Hierarchy.HierarchyId for columns declared hierarchyid, and
        /// GetValue parses them into that type. SqlDataReader instead reports and returns the
        /// SqlHierarchyId user-defined type for such columns.
        /// </summary>
        public override Type GetFieldType(int ordinal) => IsHierarchyId(ordinal) ? typeof(HierarchyId) : inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => inner.GetInt64(ordinal);
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        /// <summary>As SQL Server's reader does, an unknown column name throws instead of giving -1.</summary>
        public override int GetOrdinal(string name)
        {
            var ordinal = inner.GetOrdinal(name);
            return ordinal >= 0 ? ordinal : throw new IndexOutOfRangeException(name);
        }
        public override string GetString(int ordinal) => inner.GetString(ordinal);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool NextResult() => inner.NextResult();
        public override bool Read() => inner.Read();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override void Close() => inner.Close();

        public override object GetValue(int ordinal)
        {
            var value = inner.GetValue(ordinal);
            return value is string path && IsHierarchyId(ordinal) ? HierarchyId.Parse(path) : value;
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        private bool IsHierarchyId(int ordinal) => string.Equals(inner.GetDataTypeName(ordinal), "hierarchyid", StringComparison.OrdinalIgnoreCase);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
