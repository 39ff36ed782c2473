/*
 * Builds the data set for one export template by running raw SQL against the message database and
 * attaching child rows to their parents in memory. QueryExportDataSet reads the ExportEntities
 * flags to decide which groups to load. Message types and tips each come from one query, while
 * their texts and taxonomy links come from separate queries that are grouped by parent id and
 * attached afterwards. Each query repeats the template's relevance limits and its filter rows
 * (group, subgroup and hierarchy matching), and the text queries also apply the template's
 * languages. All queries run one after another on the single injected context.
 */
using Welvalia.MsgFinder.API.Services.Export.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.Entities;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Entity;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Export;

/// <summary>
/// Holds no state besides the context, so one instance can serve several exports as long as the
/// context itself may be reused.
/// </summary>
public class ExportQueryExecutor : IExportQueryExecutor
{
    /// <summary>
    /// Gives access to Database.SqlQuery, which runs each raw SQL string below. Result columns are
    /// mapped onto entity properties by name, which is why the queries alias columns such as
    /// MessageSubgroupId or TaxonomyItemId.
    /// </summary>
    public ILiMsgContext LiMsgContext { get; }

    public ExportQueryExecutor(ILiMsgContext liMsgContext)
    {
        LiMsgContext = liMsgContext;
    }

    /// <summary>
    /// Runs up to three independent loads chosen by the flags in exportEntities. A flag that is not
    /// set leaves the matching property of the new ExportDataSet unassigned. replacementLanguage is
    /// passed down as the extra text language that is accepted alongside the template's own
    /// languages. If exportTemplateId matches no template, every query joins on no row and the sets
    /// come back empty.
    /// </summary>
    public async Task<ExportDataSet> QueryExportDataSet(int exportTemplateId, ExportEntities exportEntities, int? replacementLanguage = null)
    {
        ExportDataSet exportDataSet = new ExportDataSet();

        // The MessageTypeLiuids and MessageTypeComponents flags are read only inside
        // QueryMessageTypes. They have no effect unless MessageTypes is also set.
        if (exportEntities.HasFlag(ExportEntities.MessageTypes))
            exportDataSet.MessageTypes = await QueryMessageTypes(exportTemplateId, replacementLanguage, exportEntities);

        // Each load is awaited before the next one starts, so only one query runs on the shared
        // context at a time.
        if (exportEntities.HasFlag(ExportEntities.Tips))
            exportDataSet.Tips = await QueryTips(exportTemplateId, replacementLanguage);

        // Message-type/tip links are loaded on their own. They are not attached to the types or
        // tips loaded above; the caller receives them as a flat list.
        if (exportEntities.HasFlag(ExportEntities.MessageTypeTips))
            exportDataSet.MessageTypeTips = await QueryMessageTypeTips(exportTemplateId);

        return exportDataSet;
    }

    /// <summary>
    /// Loads the filtered message types first, then fetches all of their texts in one query and
    /// attaches them by MessageTypeId. Taxonomy links are fetched and attached the same way when
    /// requested. This costs one query per child kind instead of one query per type. Each child
    /// query re-applies the same template filter on its own, so the child rows line up with the
    /// parent list.
    /// </summary>
    private async Task<IList<MessageType>> QueryMessageTypes(int exportTemplateId, int? additionalLanguageId, ExportEntities exportEntities)
    {
        // The WHERE clause first applies the relevance limits. With neither limit set, every type
        // passes; with one limit set, the matching relevance bit must be 1; with both set, either
        // bit is enough. For example, both limits on and a type with operation 0 and service 1
        // passes through the third branch. The EXISTS then needs at least one filter row of the
        // template whose null columns act as wildcards. A template with no filter rows therefore
        // exports no types.
        string sqlQuery = @"
SELECT mt.Id, mt.ModifiedAt, mt.ModifiedBy, sg.Id AS MessageSubgroupId, g.Name AS MessageGroupName, sg.Name AS MessageSubgroupName, mt.Code, mt.Spn, mt.Fmi, mt.CodeAsHexString, mt.DefineName, mt.IsOperationRelevant, mt.IsServiceRelevant
	FROM data.tMessageType AS mt
		JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
		JOIN data.tMessageGroup as g ON g.Id = sg.MessageGroupId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
	WHERE (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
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
		)
	ORDER BY g.Name, sg.Name, mt.Code";

        // A fresh parameter object is created for each query, because one SqlParameter cannot
        // belong to two commands.
        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };

        // The hierarchy checks in the SQL accept a link in either direction. A filter on node /1/
        // matches a type linked to /1/3/ (descendant) or to / (ancestor), but not a type linked to
        // /2/.
        var messageTypes = await LiMsgContext.Database
                                .SqlQuery<MessageType>(sqlQuery, exportTemplateIdParameter)
                                .ToListAsync();

        // The texts are grouped by MessageTypeId so that each type can look up its array in
        // constant time. A type with no text rows has no key, and GetOrDefault then supplies its
        // fallback.
        Dictionary<int, MessageText[]> messageTextsByMessageTypeId =
            (await QueryMessageTexts(exportTemplateId, additionalLanguageId))
                .GroupBy(messageText => messageText.MessageTypeId)
                .ToDictionary(group => group.Key, group => group.ToArray());

        // Assigns texts, or the lookup's fallback, to every type, including types that have no
        // texts in the selected languages.
        foreach (var messageType in messageTypes)
            messageType.MessageTexts = messageTextsByMessageTypeId.GetOrDefault(messageType.Id);

        // Liuid links are fetched only when the caller asked for them. They share the
        // MessageTypeTaxonomyLink shape with component links, with TaxonomyItemId holding the
        // liuid id.
        if (exportEntities.HasFlag(ExportEntities.MessageTypeLiuids))
        {
            Dictionary<int, MessageTypeTaxonomyLink[]> messageTypeLiuidsByMessageTypeId =
                (await QueryMessageTypeLiuids(exportTemplateId))
                    .GroupBy(link => link.MessageTypeId)
                    .ToDictionary(group => group.Key, group => group.ToArray());

            foreach (var messageType in messageTypes)
                messageType.MessageTypeLiuids = messageTypeLiuidsByMessageTypeId.GetOrDefault(messageType.Id);
        }

        // Component links follow the same grouping and attaching pattern. Here TaxonomyItemId
        // holds the component id.
        if (exportEntities.HasFlag(ExportEntities.MessageTypeComponents))
        {
            Dictionary<int, MessageTypeTaxonomyLink[]> messageTypeComponentsByMessageTypeId =
                (await QueryMessageTypeComponents(exportTemplateId))
                    .GroupBy(link => link.MessageTypeId)
                    .ToDictionary(group => group.Key, group => group.ToArray());

            foreach (var messageType in messageTypes)
                messageType.MessageTypeComponents = messageTypeComponentsByMessageTypeId.GetOrDefault(messageType.Id);
        }

        // The list keeps the SQL order: group name, subgroup name, then code.
        return messageTypes;
    }


    /// <summary>
    /// Returns the texts of every message type that passes the same relevance and filter rules as
    /// QueryMessageTypes, limited to languages the template accepts. The rows are not ordered,
    /// because the caller regroups them by MessageTypeId.
    /// </summary>
    private async Task<IEnumerable<MessageText>> QueryMessageTexts(int exportTemplateId, int? additionalLanguageId)
    {
        // A text qualifies when its language is one of the template's languages or equals
        // @additionalLanguageId. The extra language is still tested inside the EXISTS over
        // template language rows, so a template with no language rows yields no texts, even for
        // the extra language. Group matching uses sg.MessageGroupId directly, so no join on
        // tMessageGroup is needed.
        string sqlQuery = @"
SELECT txt.MessageTypeId, txt.ModifiedAt, txt.ModifiedBy, txt.ActivationText, txt.DeactivationText, txt.LanguageId, txt.Version, txt.WorkflowStatusId
	FROM data.tMessageType AS mt
		JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.tMessageText as txt ON txt.MessageTypeId = mt.Id 
	WHERE (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
			OR et.IsLimitedToOperationRelevantMessageTypes = 1 AND mt.IsOperationRelevant = 1
			OR et.IsLimitedToServiceRelevantMessageTypes = 1 AND mt.IsServiceRelevant = 1)
		AND EXISTS (
			SELECT * 
			FROM data.rtExportTemplateLanguage AS etl
			WHERE etl.ExportTemplateId = et.Id 
				AND (txt.LanguageId = etl.LanguageId OR (@additionalLanguageId IS NOT NULL AND txt.LanguageId = @additionalLanguageId))
		) 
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

        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };
        // A null additionalLanguageId is sent as DBNull.Value, because a plain null would leave
        // the parameter unset. In SQL, "@additionalLanguageId IS NOT NULL" is then false, so only
        // the template's own languages match.
        var additionalLanguageIdParameter = new SqlParameter("additionalLanguageId", SqlDbType.Int) { Value = (object)additionalLanguageId ?? DBNull.Value };

        // Columns are mapped onto MessageText by name. ActivationText and DeactivationText are
        // loaded together with the workflow and version fields.
        var messageTexts = await LiMsgContext.Database
                                .SqlQuery<MessageText>(sqlQuery, exportTemplateIdParameter, additionalLanguageIdParameter)
                                .ToListAsync();

        return messageTexts;
    }

    /// <summary>
    /// Returns every liuid link of each message type that passes the template's relevance and
    /// filter rules. The links are not narrowed to the filter's hierarchy, so a type matched
    /// through one liuid still brings all of its liuid links.
    /// </summary>
    private async Task<IEnumerable<MessageTypeTaxonomyLink>> QueryMessageTypeLiuids(int exportTemplateId)
    {
        // Unlike QueryMessageTypes, this query needs the template to have at least one language
        // row, although no language column is compared. For a template without languages it
        // returns no links, even when types are exported.
        string sqlQuery = @"
SELECT mtl.MessageTypeId, mtl.LiuidId AS TaxonomyItemId
	FROM data.tMessageType AS mt
		JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.rtMessageTypeLiuid as mtl ON mtl.MessageTypeId = mt.Id 
	WHERE (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
			OR et.IsLimitedToOperationRelevantMessageTypes = 1 AND mt.IsOperationRelevant = 1
			OR et.IsLimitedToServiceRelevantMessageTypes = 1 AND mt.IsServiceRelevant = 1)
		AND EXISTS (
			SELECT * 
			FROM data.rtExportTemplateLanguage AS etl
			WHERE etl.ExportTemplateId = et.Id 
		) 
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

        // Only the template id is needed here, because links carry no language.
        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };

        // Each row keeps a link's MessageTypeId and the liuid id renamed to TaxonomyItemId.
        var messageTypeLiuids = await LiMsgContext.Database
                                .SqlQuery<MessageTypeTaxonomyLink>(sqlQuery, exportTemplateIdParameter)
                                .ToListAsync();

        return messageTypeLiuids;
    }

    /// <summary>
    /// Mirror of QueryMessageTypeLiuids for component links. It returns all component links of
    /// qualifying types, under the same language-row requirement.
    /// </summary>
    private async Task<IEnumerable<MessageTypeTaxonomyLink>> QueryMessageTypeComponents(int exportTemplateId)
    {
        // The SQL is identical to the liuid query except for the selected link table and the
        // aliased column.
        string sqlQuery = @"
SELECT mtc.MessageTypeId, mtc.ComponentId AS TaxonomyItemId
	FROM data.tMessageType AS mt
		JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.rtMessageTypeComponent as mtc ON mtc.MessageTypeId = mt.Id 
	WHERE (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
			OR et.IsLimitedToOperationRelevantMessageTypes = 1 AND mt.IsOperationRelevant = 1
			OR et.IsLimitedToServiceRelevantMessageTypes = 1 AND mt.IsServiceRelevant = 1)
		AND EXISTS (
			SELECT * 
			FROM data.rtExportTemplateLanguage AS etl
			WHERE etl.ExportTemplateId = et.Id 
		) 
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

        // The result is awaited and returned as a flat list, which QueryMessageTypes groups by
        // MessageTypeId.
        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };

        var messageTypeComponents = await LiMsgContext.Database
                                .SqlQuery<MessageTypeTaxonomyLink>(sqlQuery, exportTemplateIdParameter)
                                .ToListAsync();

        return messageTypeComponents;
    }

    /// <summary>
    /// Loads tips whose tip type is enabled for the template and which are linked to at least one
    /// message type, then attaches their texts by TipId. The outer join yields one row per link, so
    /// GROUP BY folds those rows back into one row per tip.
    /// </summary>
    private async Task<IList<Tip>> QueryTips(int exportTemplateId, int? additionalLanguageId)
    {
        // The bit flags get +0 because MIN does not accept a bit column, and the result is cast
        // back to bit. A tip is relevant only if every linked type that passed the outer relevance
        // limit is relevant. For example, links to types with operation flags 1 and 0 give MIN 0,
        // so the flag is false. In the EXISTS, the link's own liuid or component must also lie on
        // the filter's hierarchy line. A link without one fails any hierarchy-filtered row,
        // because its HierarchyId is null.
        string sqlQuery = @"
SELECT t.Id, t.ModifiedAt, t.ModifiedBy, tt.Id AS TipTypeId, tt.Code AS TipTypeCode, CAST(MIN(mt.IsOperationRelevant+0) AS BIT) AS IsOperationRelevant, CAST(MIN(mt.IsServiceRelevant+0) AS BIT) AS IsServiceRelevant
	FROM data.tTip as t
		JOIN data.tTipType as tt ON tt.Id = t.TipTypeId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.tMessageTypeTip AS mtt ON mtt.TipId = t.Id
		JOIN data.tMessageType AS mt ON mt.Id = mtt.MessageTypeId
	WHERE t.TipTypeId IN (SELECT TipTypeId FROM data.rtExportTemplateTipType AS ettt WHERE ettt.ExportTemplateId = et.Id)
		AND (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
			OR et.IsLimitedToOperationRelevantMessageTypes = 1 AND mt.IsOperationRelevant = 1
			OR et.IsLimitedToServiceRelevantMessageTypes = 1 AND mt.IsServiceRelevant = 1)
		AND EXISTS (
			SELECT *
			FROM data.tMessageType AS mt
				JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
				JOIN data.tMessageGroup as g ON g.Id = sg.MessageGroupId
				JOIN data.tMessageTypeTip AS mtt ON mtt.MessageTypeId = mt.Id
				LEFT JOIN data.tLiuid as mttLiuid ON mttLiuid.Id = mtt.LiuidId
				LEFT JOIN data.tComponent as mttComponent ON mttComponent.Id = mtt.ComponentId
			WHERE mtt.TipId = t.Id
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
		)
	GROUP BY t.Id, t.ModifiedAt, t.ModifiedBy, tt.Id, tt.Code
	ORDER BY t.Id";

        // The inner EXISTS declares its own mt and mtt aliases, which shadow the outer ones. The
        // filter therefore checks any link of the tip, while the relevance limit applies to the
        // outer join rows.
        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };

        var tips = await LiMsgContext.Database
                        .SqlQuery<Tip>(sqlQuery, exportTemplateIdParameter)
                        .ToListAsync();

        // Texts are grouped by TipId exactly as message texts are grouped by type.
        Dictionary<int, TipText[]> tipTextsByTipId =
            (await QueryTipTexts(exportTemplateId, additionalLanguageId))
                .GroupBy(tipText => tipText.TipId)
                .ToDictionary(group => group.Key, group => group.ToArray());

        // Tips without texts in the accepted languages receive the lookup's fallback instead of
        // being dropped.
        foreach (var tip in tips)
            tip.TipTexts = tipTextsByTipId.GetOrDefault(tip.Id);

        // The tips are returned in ascending Id order, following the SQL ORDER BY.
        return tips;
    }

    /// <summary>
    /// Returns texts of tips of enabled tip types in the accepted languages. A tip's texts qualify
    /// when at least one of its linked types passes both the relevance limit and the filter inside
    /// the same EXISTS.
    /// </summary>
    private async Task<IEnumerable<TipText>> QueryTipTexts(int exportTemplateId, int? additionalLanguageId)
    {
        // This query places the relevance check inside the EXISTS, next to the filter, and so ties
        // both to the same linked type. QueryTips instead tests relevance on the outer join rows.
        // The language rule is the same as for message texts, including the requirement for at
        // least one template language row.
        string sqlQuery = @"
SELECT txt.TipId, txt.ModifiedAt, txt.ModifiedBy, txt.Text, txt.Version, txt.LanguageId, txt.WorkflowStatusId
	FROM data.tTip as t
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
		JOIN data.tTipText as txt ON txt.TipId = t.Id 
	WHERE 
		t.TipTypeId IN (SELECT TipTypeId FROM data.rtExportTemplateTipType AS ettt WHERE ettt.ExportTemplateId = et.Id)
		AND EXISTS (
			SELECT * 
			FROM data.rtExportTemplateLanguage AS etl
			WHERE etl.ExportTemplateId = et.Id 
				AND (txt.LanguageId = etl.LanguageId OR (@additionalLanguageId IS NOT NULL AND txt.LanguageId = @additionalLanguageId))
		)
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

        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };
        // DBNull.Value turns the extra-language test off when no replacement language is given.
        var additionalLanguageIdParameter = new SqlParameter("additionalLanguageId", SqlDbType.Int) { Value = (object)additionalLanguageId ?? DBNull.Value };

        // Rows are returned unordered, because the caller only groups them.
        var tipTexts = await LiMsgContext.Database
                                .SqlQuery<TipText>(sqlQuery, exportTemplateIdParameter, additionalLanguageIdParameter)
                                .ToListAsync();

        return tipTexts;
    }

    /// <summary>
    /// Returns one row per message-type/tip link. Each row carries the type's group, subgroup and
    /// code and the link's optional liuid and component with their full paths.
    /// </summary>
    private async Task<IList<MessageTypeTip>> QueryMessageTypeTips(int exportTemplateId)
    {
        // The filter is tested per link. When a filter row names a liuid or component, both the
        // type's own links and the link's own liuid or component must sit on that hierarchy line.
        // Because the link columns come from LEFT JOINs, a link without a liuid returns null
        // LiuidId and LiuidFullPath, and it fails any liuid-filtered row. Rows are sorted with the
        // highest Priority first.
        string sqlQuery = @"
SELECT mtt.Id, mtt.ModifiedAt, mtt.ModifiedBy, mtt.MessageTypeId, g.Name AS MessageGroupName, sg.Name AS MessageSubgroupName, mt.Code, mt.CodeAsHexString, mtt.TipId, mtt.Priority, mttLiuid.Id AS LiuidId, mttLiuid.FullPath AS LiuidFullPath, mttComponent.Id AS ComponentId, mttComponent.FullPath AS ComponentFullPath
	FROM data.tMessageType AS mt
		JOIN data.tMessageSubgroup as sg ON sg.Id = mt.MessageSubgroupId
		JOIN data.tMessageGroup as g ON g.Id = sg.MessageGroupId
		JOIN data.tMessageTypeTip as mtt ON mtt.MessageTypeId = mt.Id
		LEFT JOIN data.tLiuid as mttLiuid ON mttLiuid.Id = mtt.LiuidId
		LEFT JOIN data.tComponent as mttComponent ON mttComponent.Id = mtt.ComponentId
		JOIN data.tTip as t ON t.Id = mtt.TipId
		JOIN data.tExportTemplate AS et ON et.Id = @exportTemplateId
	WHERE t.TipTypeId IN (SELECT TipTypeId FROM data.rtExportTemplateTipType AS ettt WHERE ettt.ExportTemplateId = et.Id)
		AND (et.IsLimitedToOperationRelevantMessageTypes = 0 AND et.IsLimitedToServiceRelevantMessageTypes = 0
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
	ORDER BY mtt.Priority DESC, MessageGroupName, MessageSubgroupName, mt.Code, mtt.TipId";

        // The template id is the only input, because links carry no language.
        var exportTemplateIdParameter = new SqlParameter("exportTemplateId", SqlDbType.Int) { Value = exportTemplateId };

        var messageTypeTips = await LiMsgContext.Database
                                .SqlQuery<MessageTypeTip>(sqlQuery, exportTemplateIdParameter)
                                .ToListAsync();

        // The flat list is returned unchanged, and QueryExportDataSet stores it directly.
        return messageTypeTips;
    }
}
