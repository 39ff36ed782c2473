// Stands in for Microsoft SQL Server's built-in functions and full-text search: SQL functions
// bound to every SQLite connection of the stand-in. Hierarchy ids are text paths ("/1/2/"); LIKE
// and CHARINDEX compare case-insensitively as SQL Server's default collation does; LIKE knows
// T-SQL character classes ([a-z], [^a-z0-9]).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class SqlServerFunctions
    {
        internal static void BindTo(SQLiteConnection connection)
        {
            Bind(connection, "IsDescendantOf", 2, args => IsNull(args) ? (object)DBNull.Value : IsDescendantOf((string)args[0], (string)args[1]) ? 1 : 0);
            Bind(connection, "ContainsMatch", -1, args => args.Skip(1).Any(text => ContainsRank(text as string, args[0] as string) > 0) ? 1 : 0);
            Bind(connection, "ContainsRank", 2, args => ContainsRank(args[0] as string, args[1] as string));
            Bind(connection, "FreeTextRank", 2, args => FreeTextRank(args[0] as string, args[1] as string));
            Bind(connection, "like", 2, args => IsNull(args) ? (object)DBNull.Value : Like(Convert.ToString(args[1]), Convert.ToString(args[0]), null) ? 1 : 0);
            Bind(connection, "like", 3, args => IsNull(args) ? (object)DBNull.Value : Like(Convert.ToString(args[1]), Convert.ToString(args[0]), Convert.ToString(args[2])) ? 1 : 0);
            Bind(connection, "CHARINDEX", 2, args => IsNull(args) ? (object)DBNull.Value : CharIndex(Convert.ToString(args[0]), Convert.ToString(args[1]), 1));
            Bind(connection, "CHARINDEX", 3, args => IsNull(args) ? (object)DBNull.Value : CharIndex(Convert.ToString(args[0]), Convert.ToString(args[1]), Convert.ToInt32(args[2])));
        }

        public static bool IsDescendantOf(string node, string ancestor) => node.StartsWith(ancestor, StringComparison.Ordinal);

        /// <summary>CONTAINS: a word ("pump"), a prefix ("pump*") or a phrase ("oil pump"), in quotes or not.</summary>
        public static int ContainsRank(string text, string searchCondition)
        {
            if (text == null || string.IsNullOrWhiteSpace(searchCondition))
                return 0;
            // Handles only one word, one prefix term or one phrase. SQL Server's CONTAINS also
            // takes AND, OR, AND NOT, NEAR and FORMSOF conditions, which here are matched as a
            // plain phrase of words.
            var condition = searchCondition.Trim().Trim('"').Trim();
            var prefix = condition.EndsWith("*");
            var terms = Words(condition.TrimEnd('*'));
            if (terms.Length == 0)
                return 0;
            var words = Words(text);
            var hits = 0;
            for (var start = 0; start + terms.Length <= words.Length; start++)
            {
                var match = true;
                for (var i = 0; i < terms.Length && match; i++)
                {
                    var last = i == terms.Length - 1;
                    match = prefix && last ? words[start + i].StartsWith(terms[i], StringComparison.Ordinal) : words[start + i] == terms[i];
                }
                if (match)
                    hits++;
            }
            // The rank is the number of positions that match. SQL Server's CONTAINSTABLE gives
            // RANK as a relevance value from 0 to 1000.
            return hits;
        }

        /// <summary>FREETEXT: every word of the search text counts, in any inflection that shares its stem.</summary>
        public static int FreeTextRank(string text, string freeText)
        {
            if (text == null || freeText == null)
                return 0;
            var words = Words(text);
            // An inflection is guessed from a shared prefix that is at least three letters long
            // and two letters shorter than the shorter word. For example, "pumps" and "pumped"
            // share "pum". There is no stoplist or thesaurus, unlike SQL Server's FREETEXT, which
            // uses a language word breaker, stemmer, thesaurus and stoplist.
            return Words(freeText).Distinct().Sum(term => words.Count(word => SameStem(word, term)));
        }

        public static bool Like(string value, string pattern, string escape)
        {
            var regex = LikePatterns.GetOrAdd((pattern, escape), key => new Regex(LikeToRegex(key.Pattern, key.Escape),
                RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant));
            return regex.IsMatch(value);
        }

        public static int CharIndex(string find, string text, int start)
        {
            var from = Math.Max(start, 1) - 1;
            return from > text.Length ? 0 : text.IndexOf(find, from, StringComparison.OrdinalIgnoreCase) + 1;
        }

        private static readonly ConcurrentDictionary<(string Pattern, string Escape), Regex> LikePatterns = new ConcurrentDictionary<(string, string), Regex>();

        private static string LikeToRegex(string pattern, string escape)
        {
            var escapeChar = string.IsNullOrEmpty(escape) ? (char?)null : escape[0];
            var regex = new StringBuilder("^");
            for (var i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                if (escapeChar == c && i + 1 < pattern.Length)
                    regex.Append(Regex.Escape(pattern[++i].ToString()));
                else if (c == '%')
                    regex.Append(".*");
                else if (c == '_')
                    regex.Append('.');
                else if (c == '[' && pattern.IndexOf(']', i + 1) > i + 1)
                {
                    var end = pattern.IndexOf(']', i + 1);
                    var set = pattern.Substring(i + 1, end - i - 1);
                    regex.Append(set.StartsWith("^") ? "[^" + Regex.Escape(set.Substring(1)).Replace("\\-", "-") + "]" : "[" + Regex.Escape(set).Replace("\\-", "-") + "]");
                    i = end;
                }
                else
                    regex.Append(Regex.Escape(c.ToString()));
            }
            return regex.Append('$').ToString();
        }

        private static string[] Words(string text) =>
            Regex.Split(text.ToLowerInvariant(), @"[^\p{L}\p{Nd}]+").Where(word => word.Length > 0).ToArray();

        private static bool SameStem(string word, string term)
        {
            var stem = Math.Max(3, Math.Min(word.Length, term.Length) - 2);
            return word == term || (word.Length >= stem && term.Length >= stem && string.CompareOrdinal(word, 0, term, 0, stem) == 0);
        }

        private static bool IsNull(object[] args) => args.Any(arg => arg == null || arg is DBNull);

        private static void Bind(SQLiteConnection connection, string name, int argumentCount, Func<object[], object> function)
        {
            connection.BindFunction(new SQLiteFunctionAttribute(name, argumentCount, FunctionType.Scalar), new ScalarFunction(function));
        }

        private sealed class ScalarFunction : SQLiteFunction
        {
            private readonly Func<object[], object> function;
            public ScalarFunction(Func<object[], object> function) { this.function = function; }
            public override object Invoke(object[] args) => function(args);
        }
    }
}
