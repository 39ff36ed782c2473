/*
 * Supplies the SQL for the translation-completeness report: one query for message texts and one
 * for tip texts. Each query fixes the template by @exportTemplateId and pairs every item in the
 * template's scope with each template language. The texts are left-joined, so a missing text still
 * counts as expected. Scope is decided in SQL by the template's relevance flags and its filter
 * rows, matched against the Liuid and component hierarchies.
 */
namespace Welvalia.MsgFinder.API.Services.Export.Report
{
    public class TranslationTextsCompletenessSqlQueryProvider : ITranslationTextsCompletenessSqlQueryProvider
    {
        /// <summary>
        /// The query produces one row per (message type, template language) pair. COUNT(mt.Id) is
        /// the expected text count, COUNT(distinct mt.Id) the type count, and COUNT(txt.Id) counts
        /// only pairs where a text was joined. The CASE counts texts whose WorkflowStatusId is not
        /// 0. For example, 10 types in scope and 3 languages give ExpectedTextsCount 30 and
        /// TypesCount 10. A template limited by neither flag takes all types; otherwise a type
        /// needs the matching relevance flag (either one if both limits are set). A type must also
        /// match at least one filter row, so a template with no filter rows reports all zeros.
        /// </summary>
        private const string MessageTextsTranslationCompletenessReportQuery = @"
SELECT COUNT(mt.Id) AS ExpectedTextsCount, COUNT(distinct mt.Id) AS TypesCount, COUNT(txt.Id) AS ExistingTextsCount, COUNT(CASE WHEN txt.WorkflowStatusId <> 0 THEN 1 ELSE NULL END) AS QuestionableTextsCount
	FROM data.tMessageType AS mt
		JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.rtExportTemplateLanguage as etl ON etl.ExportTemplateId = et.Id 
		LEFT OUTER JOIN data.tMessageText as txt ON txt.MessageTypeId = mt.Id 
			AND txt.LanguageId = etl.LanguageId
	WHERE (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
			OR et.IsLimitedToOperationRelevantMessageTypes = 1 AND mt.IsOperationRelevant = 1
			OR et.IsLimitedToServiceRelevantMessageTypes = 1 AND mt.IsServiceRelevant = 1)
		AND EXISTS(
			SELECT *
				FROM data.tExportTemplateFilter AS etf
					LEFT JOIN data.tLiuid AS filterLiuid ON filterLiuid.Id = etf.LiuidId
					LEFT JOIN data.tComponent AS filterComponent ON filterComponent.Id = etf.ComponentId
				WHERE etf.ExportTemplateId = et.Id
					AND (etf.MessageGroupId = sg.MessageGroupId OR etf.MessageGroupId IS NULL)
					AND (etf.MessageSubGroupId = sg.Id OR etf.MessageSubGroupId IS NULL)
					AND (etf.LiuidId IS NULL
						OR EXISTS (
							SELECT * 
								FROM data.rtMessageTypeLiuid as rtl 
									JOIN data.tLiuid AS refLiuid ON refLiuid.Id = rtl.LiuidId
								WHERE rtl.MessageTypeId = mt.Id
									AND (refLiuid.HierarchyId.IsDescendantOf(filterLiuid.HierarchyId) = 1
										OR filterLiuid.HierarchyId.IsDescendantOf(refLiuid.HierarchyId) = 1)
						)  
					)
					AND (etf.ComponentId IS NULL
						OR EXISTS (
							SELECT * 
								FROM data.rtMessageTypeComponent as rtc
									JOIN data.tComponent AS refComponent ON refComponent.Id = rtc.ComponentId
								WHERE rtc.MessageTypeId = mt.Id
									AND (refComponent.HierarchyId.IsDescendantOf(filterComponent.HierarchyId) = 1
										OR filterComponent.HierarchyId.IsDescendantOf(refComponent.HierarchyId) = 1)
						)  
					)
		)";

        /// <summary>
        /// Counts the same way per (tip, template language) pair, with TipsCount as the distinct
        /// tip count. A tip is in scope only if its tip type is one of the template's tip types and
        /// at least one message type linked to it through tMessageTypeTip passes the same relevance
        /// and filter rules. In a filter row, NULL group, subgroup, Liuid or component columns
        /// match anything. A set Liuid or component matches when the linked node is the filter
        /// node, an ancestor of it or a descendant of it. For tips, the link's own Liuid or
        /// component must also be set and must match in the same way.
        /// </summary>
        private const string TipTextsTranslationCompletenessReportQuery = @"
SELECT COUNT(t.Id) AS ExpectedTextsCount, COUNT(distinct t.Id) AS TipsCount, COUNT(txt.Id) AS ExistingTextsCount, COUNT(CASE WHEN txt.WorkflowStatusId <> 0 THEN 1 ELSE NULL END) AS QuestionableTextsCount
	FROM data.tTip as t
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.rtExportTemplateLanguage as etl ON etl.ExportTemplateId = et.Id 
		LEFT JOIN data.tTipText as txt ON txt.TipId = t.Id 
			AND txt.LanguageId = etl.LanguageId
	WHERE 
		t.TipTypeId IN (SELECT TipTypeId FROM data.rtExportTemplateTipType AS ettt WHERE ettt.ExportTemplateId = et.Id)
		AND EXISTS (
			SELECT *
			FROM data.tMessageType AS mt
				JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
				JOIN data.tMessageGroup as g ON g.Id = sg.MessageGroupId
				JOIN data.tMessageTypeTip AS mtt ON mtt.MessageTypeId = mt.Id
				LEFT JOIN data.tLiuid as mttLiuid ON mttLiuid.Id = mtt.LiuidId
				LEFT JOIN data.tComponent as mttComponent ON mttComponent.Id = mtt.ComponentId
			WHERE mtt.TipId = t.Id 
				AND (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
			        OR et.IsLimitedToOperationRelevantMessageTypes = 1 AND mt.IsOperationRelevant = 1
			        OR et.IsLimitedToServiceRelevantMessageTypes = 1 AND mt.IsServiceRelevant = 1)
		        AND EXISTS(
					SELECT *
						FROM data.tExportTemplateFilter AS etf
							LEFT JOIN data.tLiuid AS filterLiuid ON filterLiuid.Id = etf.LiuidId
							LEFT JOIN data.tComponent AS filterComponent ON filterComponent.Id = etf.ComponentId
						WHERE etf.ExportTemplateId = et.Id
							AND (etf.MessageGroupId = g.Id OR etf.MessageGroupId IS NULL)
							AND (etf.MessageSubGroupId = sg.Id OR etf.MessageSubGroupId IS NULL)
							AND (etf.LiuidId IS NULL
								OR EXISTS (
									SELECT * 
										FROM data.rtMessageTypeLiuid as mtl 
											JOIN data.tLiuid AS refLiuid ON refLiuid.Id = mtl.LiuidId
										WHERE mtl.MessageTypeId = mt.Id
											AND (refLiuid.HierarchyId.IsDescendantOf(filterLiuid.HierarchyId) = 1
												OR filterLiuid.HierarchyId.IsDescendantOf(refLiuid.HierarchyId) = 1)
											AND mttLiuid.HierarchyId IS NOT NULL
											AND (mttLiuid.HierarchyId.IsDescendantOf(filterLiuid.HierarchyId) = 1
												OR filterLiuid.HierarchyId.IsDescendantOf(mttLiuid.HierarchyId) = 1)
								)  
							)
							AND (etf.ComponentId IS NULL
								OR EXISTS (
									SELECT * 
										FROM data.rtMessageTypeComponent as mtc
											JOIN data.tComponent AS refComponent ON refComponent.Id = mtc.ComponentId
										WHERE mtc.MessageTypeId = mt.Id
											AND (refComponent.HierarchyId.IsDescendantOf(filterComponent.HierarchyId) = 1
												OR filterComponent.HierarchyId.IsDescendantOf(refComponent.HierarchyId) = 1)
											AND mttComponent.HierarchyId IS NOT NULL
											AND (mttComponent.HierarchyId.IsDescendantOf(filterComponent.HierarchyId) = 1
												OR filterComponent.HierarchyId.IsDescendantOf(mttComponent.HierarchyId) = 1)
								)  
							)
				)
		)";

        public string GetSqlQuery(ExportTextType textType)
        {
            switch (textType)
            {
                case ExportTextType.MessageText:
                    return MessageTextsTranslationCompletenessReportQuery;
                case ExportTextType.TipText:
                    return TipTextsTranslationCompletenessReportQuery;
                default:
                    return "";
            }
        }

    }
}
