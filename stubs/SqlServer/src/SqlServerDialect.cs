// Stands in for Microsoft SQL Server's T-SQL: rewrites, at execution time, the T-SQL that
// SQLite lacks into SQLite SQL and the functions of SqlServerFunctions.
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlServerDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        private const string Name = @"[\w\.\[\]]+";

        private static readonly (Regex Pattern, string Replacement)[] Rules =
        {
            // OFFSET n ROWS FETCH NEXT m ROWS ONLY
            (new Regex(@"\bOFFSET\s+(\d+)\s+ROWS\s+FETCH\s+NEXT\s+(\d+)\s+ROWS\s+ONLY\b", Options), "LIMIT $2 OFFSET $1"),
            // a.HierarchyId.IsDescendantOf(b.HierarchyId)
            (new Regex($@"({Name})\.IsDescendantOf\(\s*({Name})\s*\)", Options), "IsDescendantOf($1, $2)"),
            // CONTAINS((a, b), @p) and CONTAINS(a, @p)
            (new Regex(@"\bCONTAINS\(\s*\(([^()]*)\)\s*,\s*(@\w+)\s*\)", Options), "ContainsMatch($2, $1)"),
            (new Regex($@"\bCONTAINS\(\s*({Name})\s*,\s*(@\w+)\s*\)", Options), "ContainsMatch($2, $1)"),
            // FREETEXTTABLE(table, column, @p) / CONTAINSTABLE(table, column, @p) with [KEY] and RANK
            (new Regex($@"\bFREETEXTTABLE\(\s*({Name})\s*,\s*(\w+)\s*,\s*(@\w+)\s*\)", Options),
                "(SELECT Id AS [KEY], FreeTextRank($2, $3) AS RANK FROM $1 WHERE FreeTextRank($2, $3) > 0)"),
            (new Regex($@"\bCONTAINSTABLE\(\s*({Name})\s*,\s*(\w+)\s*,\s*(@\w+)\s*\)", Options),
                "(SELECT Id AS [KEY], ContainsRank($2, $3) AS RANK FROM $1 WHERE ContainsRank($2, $3) > 0)"),
            // FROM t JOIN (…) AS s ON Id = …: SQL Server binds a bare Id in that ON to the tables joined so
            // far (t; s has no Id), SQLite to every table of the FROM, so later joins make it ambiguous
            (new Regex($@"\bFROM\s+({Name})(\s+JOIN\s+\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\)\s+AS\s+\w+\s+ON\s+)Id\b", Options), "FROM $1$2$1.Id"),
            (new Regex(@"\bISNULL\(", Options), "IFNULL("),
            // what the SQLite EF6 provider emits for the rows an update touched
            (new Regex(@"\blast_rows_affected\(\)", Options), "changes()"),
        };

        // 'literal' + x  ->  'literal' || x  (literals are matched whole, left to right), and
        // @p  ->  (@p COLLATE NOCASE): values compare case-insensitively, as with SQL Server's
        // default collation, also against expressions such as LOWER(column).
        private static readonly Regex LiteralsAndParameters = new Regex(@"'(?:[^']|'')*'(\s*\+)?|(?<![\w@])@\w+", Options);

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            foreach (var (pattern, replacement) in Rules)
                sql = pattern.Replace(sql, replacement);
            return LiteralsAndParameters.Replace(sql, m =>
                m.Value[0] == '@' ? "(" + m.Value + " COLLATE NOCASE)"
                : m.Groups[1].Success ? m.Value.Substring(0, m.Value.Length - 1) + "||"
                : m.Value);
        }
    }
}
