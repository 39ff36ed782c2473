/*
 * Builds a parameterized SQL Server full-text query over tip texts. Hits are ranked by a
 * CONTAINSTABLE phrase rank first and a FREETEXTTABLE rank second. BuildSearchQuery and the filter
 * helpers add to one shared parameter list, so the numbered names the helpers return match the
 * parameters sent with the query. Each row also carries the total match count, which the
 * OFFSET/FETCH paging would otherwise hide.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class FuzzyTipQueryBuilder : IFuzzyTipQueryBuilder
    {
        public SearchQuery BuildSearchQuery(FuzzySearchParametersDto searchConditions, int? offset, int? limit)
        {
            var parameters = new List<SqlParameter>();

            // Null or empty text throws before any parameter is created.
            if (string.IsNullOrEmpty(searchConditions.SearchText))
            {
                throw new ArgumentException("Precondition failed. No Text.");
            }

            // The raw text becomes @p1, which FREETEXTTABLE matches loosely.
            var fuzzyParameter = AddParameter(parameters, searchConditions.SearchText);
            // The text is wrapped in double quotes with inner quotes doubled, so CONTAINSTABLE
            // treats it as one phrase. For example, say "hi" becomes "say ""hi""".
            var containsParameter = AddParameter(parameters, $"\"{searchConditions.SearchText.Replace("\"", "\"\"")}\"");
            var languageFilter = BuildLanguageFilter(parameters, searchConditions.Language);
            var tipTypeFilter = BuildTipTypeFilter(parameters, searchConditions.TipType);
            // Offset and limit are inserted as integer literals rather than parameters; a null
            // limit falls back to the default page size.
            var offsetValue = offset ?? 0;
            var maxCount = limit ?? Common.Constants.Defaults.PageSize;

            // The INNER JOIN keeps only texts that FREETEXTTABLE matches. The LEFT JOIN adds a
            // phrase rank where one exists, leaving ContainsRank NULL otherwise, and SQL Server
            // sorts those NULLs last in descending order. A null filter string interpolates as
            // empty.
            var sqlString = $@"WITH Results AS (
                SELECT tTip.Id, tTip.TipTypeId, SearchResults.Text, SearchResults.LanguageId, SearchResults.ContainsRank, SearchResults.FuzzyRank
                    FROM data.tTip
                    JOIN (
                        SELECT TTipText.TipId, TTipText.Text, TTipText.LanguageId, CT.RANK AS ContainsRank, FT.RANK AS FuzzyRank
                        FROM data.TTipText
                        INNER JOIN FREETEXTTABLE(data.tTipText, Text, {fuzzyParameter}) AS FT ON TTipText.Id = FT.[KEY]
                        LEFT JOIN CONTAINSTABLE(data.tTipText, Text, {containsParameter}) AS CT ON TTipText.Id = CT.[KEY]
                        {languageFilter}
                    ) AS SearchResults ON Id = SearchResults.TipId {tipTypeFilter}
                ), TotalCount AS (SELECT COUNT(*) AS TotalCount FROM Results)
                SELECT * FROM Results, TotalCount
                ORDER BY ContainsRank DESC, FuzzyRank DESC
                OFFSET {offsetValue} ROWS
                FETCH NEXT {maxCount} ROWS ONLY";

            return new SearchQuery { SqlString = sqlString, Parameters = parameters.ToArray(), SpecifiedLanguage = searchConditions.Language };
        }

        private string BuildLanguageFilter(List<SqlParameter> parameters, string language)
        {
            if (!string.IsNullOrEmpty(language))
            {
                // This join and WHERE clause are placed inside the subquery, so they filter text
                // rows by language name before the join to tTip.
                return "INNER JOIN data.tLanguage ON tLanguage.Id = TTipText.LanguageId WHERE tLanguage.EnglishName = " + AddParameter(parameters, language) + "  ";
            }

            return null;
        }

        private string BuildTipTypeFilter(List<SqlParameter> parameters, string tipTypeCode)
        {
            if (!string.IsNullOrEmpty(tipTypeCode))
            {
                // This text follows the outer join's ON clause, so its JOIN and WHERE clause
                // restrict the outer select to tips whose type has the given code.
                return "JOIN data.tTipType ON tTip.TipTypeId = data.tTipType.Id WHERE data.tTipType.Code = " + AddParameter(parameters, tipTypeCode) + " ";
            }

            return null;
        }

        private string AddParameter(List<SqlParameter> parameters, string value)
        {
            var existingParameter = parameters.SingleOrDefault(a => (string)a.Value == value);
            if (existingParameter != null)
            {
                return "@" + existingParameter.ParameterName;
            }

            var newParameterName = "p" + (parameters.Count + 1);
            var newParameter = new SqlParameter(newParameterName, SqlDbType.NVarChar) { Value = value };
            parameters.Add(newParameter);

            return "@" + newParameter.ParameterName;
        }
    }
}
