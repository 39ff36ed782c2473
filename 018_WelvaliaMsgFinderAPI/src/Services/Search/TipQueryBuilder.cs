/*
 * Builds a parameterised SQL Server query that finds tip ids matching a set of search conditions,
 * together with the total match count and one page of rows. BuildSearchQuery first decides whether
 * a definite text and a language were given. BuildWhereClause then turns each condition into a
 * parenthesised group through CreateSqlCondition and joins the groups with AND. Every value
 * reaches the SQL only through AddParameter, which appends to one shared parameter list. That list
 * is handed back alongside the SQL string so both stay in step.
 */
using Welvalia.MsgFinder.Common.Utility;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.AspNetCore.Hosting;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class TipQueryBuilder : ITipQueryBuilder
    {
        public ISqlUtility SqlUtility { get; }
        public IHostingEnvironment HostingEnvironment { get; }

        public TipQueryBuilder(ISqlUtility sqlUtility, IHostingEnvironment hostingEnvironment)
        {
            SqlUtility = sqlUtility;
            HostingEnvironment = hostingEnvironment;
        }

        /// <summary>
        /// Offset defaults to 0 and limit to the configured page size. The language is taken from
        /// the first condition that definitely names one, and is returned so the searcher can
        /// prefer texts in that language.
        /// </summary>
        public SearchQuery BuildSearchQuery(SearchCondition[] searchConditions, int? offset, int? limit)
        {
            var parameters = new List<SqlParameter>();
            var definiteTextSpecified = searchConditions.Any(a => a.HasDefiniteIntention(SearchIntention.Text));
            var specifiedLanguage = searchConditions.FirstOrDefault(a => a.HasDefiniteIntention(SearchIntention.Language))?.Value;
            var whereClause = BuildWhereClause(searchConditions, definiteTextSpecified, specifiedLanguage, parameters);
            // The CTE counts all matching rows before paging, so each returned row carries the
            // full TotalCount. ORDER BY Id is required by SQL Server for OFFSET/FETCH and gives
            // stable pages.
            var selectString = "WITH Results AS (SELECT tTip.Id, tTip.TipTypeId FROM data.tTip {0} ), " +
                 "TotalCount AS (SELECT COUNT(*) AS TotalCount FROM Results) SELECT * FROM Results, TotalCount ORDER BY Id " +
                 $"OFFSET {offset ?? 0} ROWS " +
                 $"FETCH NEXT {limit ?? Common.Constants.Defaults.PageSize} ROWS ONLY";
            return new SearchQuery
            {
                SqlString = string.Format(selectString, whereClause),
                Parameters = parameters.ToArray(),
                SpecifiedLanguage = specifiedLanguage
            };
        }

        /// <summary>
        /// Each condition yields one parenthesised group, and conditions that produce nothing are
        /// dropped. The groups are ANDed, so a tip must satisfy every condition.
        /// </summary>
        private string BuildWhereClause(SearchCondition[] searchConditions, bool definiteTextSpecified, string specifiedLanguage, List<SqlParameter> parameters)
        {
            var whereConditions = searchConditions.Select(condition => CreateSqlCondition(condition, parameters, searchConditions)).Where(a => a != null).ToList();
            // The language filter is added only when text was definitely searched and a language
            // was given. It keeps tips that have a text in that language.
            if(definiteTextSpecified && specifiedLanguage != null)
            {
                whereConditions.Add("Id IN (SELECT tTipText.TipId FROM data.tTipText JOIN data.tLanguage ON tLanguage.Id = tTipText.LanguageId WHERE tLanguage.EnglishName = " + AddParameter(parameters, specifiedLanguage) + ")");
            }
            if (!whereConditions.Any())
            {
                return null;
            }
            return "WHERE " + string.Join(" AND ", whereConditions);
        }

        private string CreateSqlCondition(SearchCondition searchCondition, List<SqlParameter> parameters, SearchCondition[] searchConditions)
        {
            var sqlStatements = new List<string>();
            var whereConditions = new List<string>();
            foreach (var intention in searchCondition.PossibleIntentions)
            {
                switch (intention)
                {
                    case SearchIntention.Text:
                        sqlStatements.Add(BuildTextCondition(searchCondition, parameters));
                        break;
                    case SearchIntention.TipType:
                        var tipTypeCodeParameter = AddParameter(parameters, searchCondition.Value);
                        sqlStatements.Add("SELECT tTip.Id FROM data.tTip JOIN data.tTipType ON tTipType.Id = tTip.TipTypeId WHERE data.tTipType.Code = " + tipTypeCodeParameter);
                        break;
                    case SearchIntention.Priority:
                        var priorityParam = AddParameter(parameters, searchCondition.Value);
                        sqlStatements.Add("SELECT tMessageTypeTip.TipId FROM data.tMessageTypeTip WHERE tMessageTypeTip.Priority >= " + priorityParam);
                        break;
                    case SearchIntention.Group:
                        var messageGroupNameParam = AddParameter(parameters, searchCondition.Value);
                        sqlStatements.Add("SELECT tMessageTypeTip.TipId FROM data.tMessageTypeTip JOIN data.vMessageType ON vMessageType.Id = tMessageTypeTip.MessageTypeId WHERE data.vMessageType.MessageGroupName = " + messageGroupNameParam);
                        break;
                    case SearchIntention.Subgroup:
                        var messageSubgroupNameParam = AddParameter(parameters, searchCondition.Value);
                        var sqlStatement = "SELECT tMessageTypeTip.TipId FROM data.tMessageTypeTip JOIN data.vMessageType ON vMessageType.Id = tMessageTypeTip.MessageTypeId WHERE data.vMessageType.MessageSubgroupName = " + messageSubgroupNameParam;
                        // A subgroup is narrowed by the group only when another condition
                        // definitely names a group. This allows equally named subgroups in
                        // different groups to be told apart.
                        var groupCondition = searchConditions.FirstOrDefault(a => a.HasDefiniteIntention(SearchIntention.Group));
                        if(groupCondition != null)
                        {
                            var groupNameParam = AddParameter(parameters, groupCondition.Value);
                            sqlStatement += " AND vMessageType.MessageGroupName = " + groupNameParam;
                        }
                        sqlStatements.Add(sqlStatement);
                        break;
                    case SearchIntention.Liuid:
                        var hierarchyTextParam = AddParameter(parameters, searchCondition.Value);
                        // This matches tips linked to any entry either below or above the entry
                        // whose FullPath equals the value. The Component case that follows works
                        // the same way.
                        sqlStatements.Add("SELECT tMessageTypeTip.TipId FROM data.tLiuid as specifiedLiuid, data.tMessageTypeTip " +
                             "JOIN data.tLiuid as relatedLiuid ON relatedLiuid.Id = tMessageTypeTip.LiuidId " +
                             "WHERE specifiedLiuid.FullPath = " + hierarchyTextParam + " " + 
                             "AND (relatedLiuid.HierarchyId.IsDescendantOf(specifiedLiuid.HierarchyId) = 1 " +
                             "OR specifiedLiuid.HierarchyId.IsDescendantOf(relatedLiuid.HierarchyId) = 1)");
                        break;
                    case SearchIntention.Component:
                        var componentTextParam = AddParameter(parameters, searchCondition.Value);
                        sqlStatements.Add("SELECT tMessageTypeTip.TipId FROM data.tComponent as specifiedComponent, data.tMessageTypeTip " +
                            "JOIN data.tComponent as relatedComponent ON relatedComponent.Id = tMessageTypeTip.ComponentId " +
                            "WHERE specifiedComponent.FullPath = " + componentTextParam + " " +
                            "AND (relatedComponent.HierarchyId.IsDescendantOf(specifiedComponent.HierarchyId) = 1 " +
                            "OR specifiedComponent.HierarchyId.IsDescendantOf(relatedComponent.HierarchyId) = 1)");
                        break;
                    case SearchIntention.Id:
                        var tipIdParam = AddParameter(parameters, searchCondition.Value);
                        // An id match is a plain equality rather than a subquery, so it is ORed
                        // beside the union instead of joining it.
                        whereConditions.Add("data.tTip.Id = " + tipIdParam);
                        break;
                }
            }
            if (sqlStatements.Any())
            {
                var sqlUnion = "Id IN (" + string.Join(" UNION ", sqlStatements) + ")";
                whereConditions.Add(sqlUnion);
            }
            if (!whereConditions.Any())
            {
                return null;
            }
            return "(" + string.Join(" OR ", whereConditions) + ")";
        }

        private string BuildTextCondition(SearchCondition searchCondition, List<SqlParameter> parameters)
        {
            string searchString;
            // The "Offline" environment uses LIKE instead of full-text search. Prepending '.' to
            // the text gives a non-alphanumeric character before the first word, so a term at the
            // very start still matches "%[^a-z0-9]value%".
            if (HostingEnvironment.IsEnvironment("Offline"))
            {
                searchString = AddParameter(parameters, "%[^a-z0-9]" + searchCondition.Value + "%");
                return "SELECT tTipText.TipId FROM data.tTipText WHERE '.' + tTipText.Text LIKE " + searchString;
            }
            
            // This is a full-text prefix term, so "abc" matches words starting with abc.
            searchString = AddParameter(parameters, " \"" + searchCondition.Value + "*\" ");
            return "SELECT tTipText.TipId FROM data.tTipText WHERE CONTAINS(tTipText.Text, " + searchString + ")";
        }

        private string AddParameter(List<SqlParameter> parameters, string value)
        {
            var existingParameter = parameters.SingleOrDefault(a => (string)a.Value == value);
            if(existingParameter != null)
            {
                return "@" + existingParameter.ParameterName;
            }

            var parameterName = "p" + (parameters.Count + 1);
            var sqlParameter = new SqlParameter(parameterName, SqlDbType.NVarChar)
            {
                Value = value
            };
            parameters.Add(sqlParameter);
            return "@" + sqlParameter.ParameterName;
        }
    }
}
