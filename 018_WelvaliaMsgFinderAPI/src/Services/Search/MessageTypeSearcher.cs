/*
 * Runs a prebuilt SQL search for message types, adds to each row its best-matching message text
 * and its linked tips, and maps the rows to DTOs. Search runs the steps in a fixed order: the raw
 * query, texts picked by language preference, optional liuid and component lookups from the parsed
 * conditions, tips filtered by permission and hierarchy, then the texts of the kept tips. The
 * MessageTypeSearchResult rows are shared state. The loaders fill MessageText and RelatedTips on
 * them in place, so tips must be loaded before their texts and before the DTO mapping.
 */
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class MessageTypeSearcher : ISearcher<MessageTypeSearchResultDto>
    {
        public ILiMsgContext LiMsgContext { get; }

        public MessageTypeSearcher(ILiMsgContext liMsgContext, Microsoft.Extensions.Logging.ILogger<MessageTypeSearcher> logger, UserContext.IUserContextService userContextService)
        {
            this.LiMsgContext = liMsgContext;
            Logger = logger;
            UserContextService = userContextService;
        }

        public Microsoft.Extensions.Logging.ILogger<MessageTypeSearcher> Logger { get; }

        public UserContext.IUserContextService UserContextService { get; }

        public async Task<SearchResultSet<MessageTypeSearchResultDto>> Search(SearchQuery searchQuery, string sessionLanguage, SearchCondition[] conditions = null)
        {
            await LiMsgContext.Database.Connection.OpenAsync();
            // SqlQuery takes its parameters as object[], so the SqlParameter array is cast. Each
            // row is mapped onto MessageTypeSearchResult by matching column names to property
            // names.
            List<MessageTypeSearchResult> messageTypeSearchResults = await LiMsgContext.Database.SqlQuery<MessageTypeSearchResult>(searchQuery.SqlString, searchQuery.Parameters.Cast<object>().ToArray()).ToListAsync();

            // Only the ids of the returned rows are collected, so texts and tips are fetched for
            // this page alone, with one query each.
            var messageTypeIdsInResults = messageTypeSearchResults.Select(a => a.Id).ToArray();
            // Preference order: the language named in the query, then the session language, then
            // English; OrderByLanguagePreference picks the first available, and a null
            // SpecifiedLanguage just fails to match.
            var requestedLanguages = new[] { searchQuery.SpecifiedLanguage, sessionLanguage, SupportedUILanguages.English.ToString() };

            await LoadRelatedMessageTexts(messageTypeIdsInResults, messageTypeSearchResults, requestedLanguages);

            // Both lookups return null when there are no conditions or none can mean that kind of
            // path; a null value turns that hierarchy filter off.
            TLiuid liuid = await this.LoadLiuid(conditions);
            TComponent component = await this.LoadComponent(conditions);

            await LoadRelatedTips(messageTypeIdsInResults, messageTypeSearchResults, liuid, component);

            List<TTipText> relevantTipTexts = await LoadRelevantTipTexts(messageTypeSearchResults);

            return new SearchResultSet<MessageTypeSearchResultDto>
            {
                Results = messageTypeSearchResults.Select(result => CreateMessageTypeSearchResultDto(result, relevantTipTexts, requestedLanguages)).ToArray(),
                TotalCount = messageTypeSearchResults.FirstOrDefault()?.TotalCount ?? 0
            };
        }

        /// <summary>
        /// Takes the first condition that could mean a liuid, even if it could also mean something
        /// else, and looks for an exact FullPath match. No match gives null; more than one match
        /// makes SingleOrDefaultAsync throw.
        /// </summary>
        private async Task<TLiuid> LoadLiuid(SearchCondition[] conditions)
        {
            if (conditions == null)
            {
                return null;
            }

            TLiuid liuid = null;
            var liuidPath = conditions.FirstOrDefault(a => a.PossibleIntentions.Contains(SearchIntention.Liuid));
            if (liuidPath != null)
            {
                liuid = await this.LiMsgContext.Liuids.SingleOrDefaultAsync(@_ => @_.FullPath == liuidPath.Value);
            }
            return liuid;
        }

        /// <summary>
        /// Works like LoadLiuid, but for the first condition that could mean a component.
        /// </summary>
        private async Task<TComponent> LoadComponent(SearchCondition[] conditions)
        {
            if (conditions == null)
            {
                return null;
            }

            TComponent component = null;
            var componentPath = conditions.FirstOrDefault(a => a.PossibleIntentions.Contains(SearchIntention.Component));
            if (componentPath != null)
            {
                component = await this.LiMsgContext.Components.SingleOrDefaultAsync(@_ => @_.FullPath == componentPath.Value);
            }
            return component;
        }

        /// <summary>
        /// Fetches every text for the given ids in one query, then picks one per row in memory. A
        /// message type with no text at all gets a null MessageText, which the DTO mapping
        /// tolerates.
        /// </summary>
        private async Task LoadRelatedMessageTexts(ICollection<int> messageTypeIds, List<MessageTypeSearchResult> messageTypeSearchResults, string[] requestedLanguages)
        {
            List<TMessageText> messageTexts = await LiMsgContext.MessageTexts.Where(@_ => messageTypeIds.Contains(@_.MessageTypeId)).ToListAsync();

            foreach (MessageTypeSearchResult messageType in messageTypeSearchResults)
            {
                messageType.MessageText = messageTexts
                    .Where(messageText => messageText.MessageTypeId == messageType.Id)
                    .OrderByLanguagePreference(requestedLanguages)
                    .FirstOrDefault();
            }
        }

        private async Task LoadRelatedTips(ICollection<int> messageTypeIds, List<MessageTypeSearchResult> messageTypeSearchResults, TLiuid liuid, TComponent component)
        {
            // Tip and TipType are included because the permission filter and CreateLinkedTipDto
            // read them. A tip type with no level is visible to everyone. Otherwise the user's
            // permitted level must be at least the tip's level: for example, a level-2 tip is
            // shown at permitted level 3 and hidden at level 1.
            IQueryable<TMessageTypeTip> restrictedTypeTips = LiMsgContext.MessageTypeTips.Include(messageTypeTip => messageTypeTip.Tip).Include(messageTypeTip => messageTypeTip.Tip.TipType)
                .Where(messageTypeTip => messageTypeIds.Contains(messageTypeTip.MessageTypeId))
                .Where(messageTypeTip => messageTypeTip.Tip.TipType.Level == null || UserContextService.PermittedTipTypeLevel >= messageTypeTip.Tip.TipType.Level);

            if (liuid != null)
            {
                // Keeps tips whose liuid is on the same branch as the searched one, either below
                // or above it. In SQL Server hierarchyid a node counts as its own descendant, so
                // an exact match is kept too. Tips on a sibling branch are dropped.
                restrictedTypeTips = restrictedTypeTips.Where(messageTypeTip => messageTypeTip.Liuid.HierarchyId.IsDescendantOf(liuid.HierarchyId) || liuid.HierarchyId.IsDescendantOf(messageTypeTip.Liuid.HierarchyId));
            }
            if (component != null)
            {
                restrictedTypeTips = restrictedTypeTips.Where(messageTypeTip => messageTypeTip.Component.HierarchyId.IsDescendantOf(component.HierarchyId) || component.HierarchyId.IsDescendantOf(messageTypeTip.Component.HierarchyId));
            }

            var messageTypeTips = await restrictedTypeTips.ToListAsync();

            foreach (MessageTypeSearchResult messageType in messageTypeSearchResults)
            {
                // Higher priority comes first, and ties are broken by tip id. Distinct makes a tip
                // that is reached through several links, such as two liuids, appear only once.
                messageType.RelatedTips = messageTypeTips
                    .Where(messageTypeTip => messageTypeTip.MessageTypeId == messageType.Id)
                    .OrderByDescending(a => a.Priority)
                    .ThenBy(a => a.TipId)
                    .Select(messageTypeTip => messageTypeTip.Tip)
                    .Distinct()
                    .ToList();
            }
        }

        private async Task<List<TTipText>> LoadRelevantTipTexts(List<MessageTypeSearchResult> messageTypeSearchResults)
        {
            // A tip can be linked to several message types, so ids may repeat here; the Contains
            // filter still returns each text only once.
            List<int> tipIds = messageTypeSearchResults.SelectMany(a => a.RelatedTips.Select(__ => __.Id)).ToList();
            List<TTipText> relevantTipTexts = await LiMsgContext.TipTexts.Include(@_ => @_.Language).Where(@_ => tipIds.Contains(@_.TipId)).ToListAsync();
            return relevantTipTexts;
        }

        private MessageTypeSearchResultDto CreateMessageTypeSearchResultDto(MessageTypeSearchResult messageType, List<TTipText> relevantTipTexts, string[] requestedLanguages)
        {
            return new MessageTypeSearchResultDto
            {
                Id = messageType.Id,
                Code = messageType.Code,
                Subgroup = messageType.SubgroupName,
                Group = messageType.GroupName,
                IsServiceRelevant = messageType.IsServiceRelevant,
                IsOperationRelevant = messageType.IsOperationRelevant,
                ActivationText = messageType.MessageText?.ActivationText,
                DeactivationText = messageType.MessageText?.DeactivationText,
                LanguageEnglishName = messageType.MessageText?.Language.EnglishName,
                LinkedTips = messageType.RelatedTips.Select(tip => CreateLinkedTipDto(tip, relevantTipTexts, requestedLanguages)).ToArray()
            };
        }

        /// <summary>
        /// Picks the tip text in the most preferred available language; a tip with no text in any
        /// language gets a null Text.
        /// </summary>
        private LinkedTipDto CreateLinkedTipDto(TTip relatedTip, List<TTipText> relevantTipTexts, string[] requestedLanguages)
        {
            TTipText relevantTipText = relevantTipTexts
                .Where(a => a.TipId == relatedTip.Id)
                .OrderByLanguagePreference(requestedLanguages)
                .FirstOrDefault();

            return new LinkedTipDto
            {
                Id = relatedTip.Id,
                Text = relevantTipText?.Text,
                TipTypeId = relatedTip.TipType.Id
            };
        }
    }

    /// <summary>
    /// The first seven properties receive SQL result columns by name. TotalCount carries the full
    /// match count on each row. MessageText and RelatedTips stay empty until Search's loaders fill
    /// them.
    /// </summary>
    internal class MessageTypeSearchResult
    {
        public int Id { get; set; }
        public long Code { get; set; }
        public string GroupName { get; set; }
        public string SubgroupName { get; set; }
        public int TotalCount { get; set; }
        public bool IsServiceRelevant { get; set; }
        public bool IsOperationRelevant { get; set; }

        public TMessageText MessageText { get; set; }
        public List<TTip> RelatedTips { get; set; }
    }
}
