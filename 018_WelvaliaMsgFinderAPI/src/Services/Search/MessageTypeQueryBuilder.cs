/*
 * Converts parsed search conditions into a paged SQL query over the vMessageType view. Each
 * condition becomes an OR group of its possible intentions, and the groups are joined with AND in
 * the WHERE clause. Every user value goes into a shared SqlParameter list, which AddParameter
 * deduplicates by value. The language filters rows only when a definite text condition is also
 * present. Either way, the language is returned as SpecifiedLanguage, and each row carries a total
 * count for paging.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Welvalia.MsgFinder.Common.Utility;
using Microsoft.AspNetCore.Hosting;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class MessageTypeQueryBuilder : IMessageTypeQueryBuilder, IQueryBuilder
    {
        public ISqlUtility SqlUtility { get; }
        public IHostingEnvironment HostingEnvironment { get; }

        public MessageTypeQueryBuilder(ISqlUtility sqlUtility, IHostingEnvironment hostingEnvironment)
        {
            SqlUtility = sqlUtility;
            HostingEnvironment = hostingEnvironment;
        }

        public SearchQuery BuildSearchQuery(SearchCondition[] searchConditions, int? offset, int? limit)
        {
            var parameters = new List<SqlParameter>();

            var definiteTextSpecified = searchConditions.Any(a => a.HasDefiniteIntention(SearchIntention.Text));
            // Only the first condition with a definite language intention counts; any later ones
            // are not used here.
            var specifiedLanguage = searchConditions.FirstOrDefault(a => a.HasDefiniteIntention(SearchIntention.Language))?.Value;
            var whereClause = BuildWhereClause(searchConditions, definiteTextSpecified, specifiedLanguage, parameters);
            // A null WHERE clause interpolates as empty and leaves the view unfiltered. Offset and
            // limit are integer literals, and a null limit uses the default page size. Sorting by
            // group, subgroup and hex code gives pages a fixed order.
            var sqlString = $"WITH Results AS (SELECT Id, Code, MessageGroupName AS GroupName, MessageSubgroupName AS SubgroupName, CodeAsHexString, IsServiceRelevant, IsOperationRelevant FROM data.vMessageType {whereClause} ), TotalCount AS (SELECT COUNT(*) AS TotalCount FROM Results) SELECT * FROM Results, TotalCount ORDER BY GroupName, SubgroupName, CodeAsHexString " +
                    $"OFFSET {(offset ?? 0)} ROWS " +
                    $"FETCH NEXT {(limit ?? Common.Constants.Defaults.PageSize)} ROWS ONLY";
         
            // string.Format finds no numbered placeholder here, because whereClause was already
            // interpolated, so the SQL text passes through unchanged.
            return new SearchQuery { SqlString = string.Format(sqlString, whereClause), Parameters = parameters.ToArray(), SpecifiedLanguage = specifiedLanguage};
        }

        private string BuildWhereClause(SearchCondition[] searchConditions, bool definiteTextSpecified, string specifiedLanguage, List<SqlParameter> parameters)
        {
            // A condition whose intentions produce no clause, such as one with only language,
            // prio, type or id intentions, returns null and is dropped.
            var sqlConditions = searchConditions.Select(condition => CreateSqlCondition(condition, parameters, searchConditions)).Where(a => a != null).ToList();
            if (definiteTextSpecified && specifiedLanguage != null)
            {
                // This keeps only message types that have a text row in the requested language.
                sqlConditions.Add("Id IN (SELECT tMessageText.MessageTypeId FROM data.tMessageText JOIN data.tLanguage ON tLanguage.Id = tMessageText.LanguageId WHERE tLanguage.EnglishName = " + AddParameter(parameters, specifiedLanguage) + ")");
            }

            // With no clauses left, the caller gets null and the query has no WHERE.
            if (!sqlConditions.Any())
            {
                return null;
            }

            return "WHERE " + string.Join(" AND ", sqlConditions);
        }

        private string CreateSqlCondition(SearchCondition searchCondition, List<SqlParameter> parameters, SearchCondition[] searchConditions)
        {
            var textConditions = new List<string>();
            var simpleConditions = new List<string>();
            foreach (var possibleIntention in searchCondition.PossibleIntentions)
            {
                switch (possibleIntention)
                {
                    case SearchIntention.HexCode:
                    {
                        var parameterName = AddParameter(parameters, SqlUtility.ConvertHexSearchParam(searchCondition.Value));
                        simpleConditions.Add("vMessageType.CodeAsHexString LIKE " + parameterName);
                        break;
                    }

                    case SearchIntention.DecCode:
                    {
                        var parameterName = AddParameter(parameters, SqlUtility.ConvertWildcards(searchCondition.Value));
                        simpleConditions.Add("vMessageType.CodeAsString LIKE " + parameterName);
                        break;
                    }

                    case SearchIntention.Text:
                        textConditions.Add(BuildTextCondition(searchCondition, parameters));
                        break;

                    case SearchIntention.Group:
                    {
                        var parameterName = AddParameter(parameters, searchCondition.Value);
                        simpleConditions.Add("vMessageType.MessageGroupName LIKE " + parameterName);
                        break;
                    }
                    // Subgroup uses exact equality. If another condition definitely names a group,
                    // that group's name is added with AND so the subgroup must belong to it.
                    // AddParameter returns the group's existing parameter if one was already
                    // added.
                    case SearchIntention.Subgroup:
                    {
                        var parameterName = AddParameter(parameters, searchCondition.Value);
                        var subgroupCondition = "vMessageType.MessageSubgroupName = " + parameterName;
                        var groupSearchCondition = searchConditions.FirstOrDefault(a => a.HasDefiniteIntention(SearchIntention.Group));
                        if (groupSearchCondition != null)
                        {
                            var groupParameterName = AddParameter(parameters, groupSearchCondition.Value);
                            subgroupCondition += " AND vMessageType.MessageGroupName = " + groupParameterName;
                        }

                        simpleConditions.Add(subgroupCondition);
                        break;
                    }

                    case SearchIntention.DefineName:
                    {
                        // Surrounding % signs make DefineName match anywhere; for example, "ERR"
                        // becomes "%ERR%".
                        var parameterName = AddParameter(parameters, "%" + searchCondition.Value + "%");
                        simpleConditions.Add("vMessageType.DefineName LIKE " + parameterName);
                        break;
                    }
                    case SearchIntention.Liuid:
                    {
                        var parameterName = AddParameter(parameters, searchCondition.Value);
                        // This matches message types linked to the named node, any of its
                        // descendants or any of its ancestors. IsDescendantOf also returns 1 for
                        // the node itself.
                        textConditions.Add($"SELECT rtMessageTypeLiuid.MessageTypeId FROM data.tLiuid as specifiedLiuid, data.rtMessageTypeLiuid JOIN data.tLiuid as relatedLiuid ON relatedLiuid.Id = rtMessageTypeLiuid.LiuidId WHERE specifiedLiuid.FullPath = {parameterName} AND (relatedLiuid.HierarchyId.IsDescendantOf(specifiedLiuid.HierarchyId) = 1 OR specifiedLiuid.HierarchyId.IsDescendantOf(relatedLiuid.HierarchyId) = 1)");
                        break;
                    }
                    case SearchIntention.Component:
                    {
                        var parameterName = AddParameter(parameters, searchCondition.Value);
                        // Uses the same ancestor-or-descendant matching as the liuid case, applied
                        // to the component hierarchy.
                        textConditions.Add($"SELECT rtMessageTypeComponent.MessageTypeId FROM data.tComponent as specifiedComponent, data.rtMessageTypeComponent JOIN data.tComponent as relatedComponent ON relatedComponent.Id = rtMessageTypeComponent.ComponentId WHERE specifiedComponent.FullPath = {parameterName} AND (relatedComponent.HierarchyId.IsDescendantOf(specifiedComponent.HierarchyId) = 1 OR specifiedComponent.HierarchyId.IsDescendantOf(relatedComponent.HierarchyId) = 1)");
                        break;
                    }
                    case SearchIntention.Spn:
                    {
                        var parameterName = AddParameter(parameters, searchCondition.Value);
                        textConditions.Add($"SELECT Id FROM data.tMessageType WHERE Spn = {parameterName} ");
                        break;
                    }
                    case SearchIntention.Fmi:
                    {
                        var parameterName = AddParameter(parameters, searchCondition.Value);
                        textConditions.Add($"SELECT Id FROM data.tMessageType WHERE Fmi = {parameterName} ");
                        break;
                    }
                }
            }

            // All subqueries are merged with UNION into one Id IN test, which becomes one
            // alternative in the OR group.
            if (textConditions.Any())
            {
                var textCondition = "Id IN (" + string.Join(" UNION ", textConditions) + ")";
                simpleConditions.Add(textCondition);
            }

            // A condition with no recognised intention yields null, and BuildWhereClause drops it.
            if (!simpleConditions.Any())
            {
                return null;
            }

            return "(" + string.Join(" OR ", simpleConditions) + ")";
        }

        private string BuildTextCondition(SearchCondition searchCondition, List<SqlParameter> parameters)
        {
            string parameterName;
            // In the Offline environment, LIKE is used instead of full-text search. A '.' is put
            // before each text, so a match at the very start still has a non-alphanumeric
            // character in front of it. For example, "pump" matches ".Pump failed" but not
            // ".Sumpump".
            if (HostingEnvironment.IsEnvironment("Offline"))
            {
                parameterName = AddParameter(parameters, "%[^a-z0-9]" + searchCondition.Value + "%");
                return "SELECT tMessageText.MessageTypeId FROM data.tMessageText WHERE '.' + tMessageText.ActivationText LIKE " + parameterName + " OR '.' + tMessageText.DeactivationText LIKE " + parameterName;
            }

            // A quoted prefix term such as " \"pump*\" " makes CONTAINS match words beginning with
            // the value in either text column.
            parameterName = AddParameter(parameters, " \"" + searchCondition.Value + "*\" ");
            return "SELECT tMessageText.MessageTypeId FROM data.tMessageText WHERE CONTAINS((tMessageText.ActivationText, tMessageText.DeactivationText), " + parameterName + ")";
        }


        /// <summary>
        /// Names are numbered p1, p2 and so on from the list size, and equal values reuse one name.
        /// This keeps every placeholder in the SQL text paired with exactly one parameter.
        /// </summary>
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
