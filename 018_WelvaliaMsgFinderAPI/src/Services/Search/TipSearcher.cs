/*
 * Executes a built tip search query and turns the matching rows into result DTOs. The raw SQL
 * returns only ids, type ids and the total count. Related tip types, texts, message types and
 * message texts are then each loaded with a single batch query and attached in memory. The load
 * order matters: message texts are looked up from the message types already attached to the
 * results.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using System.Data.Entity;

namespace Welvalia.MsgFinder.API.Services.Search
{
    internal class TipSearcher : ISearcher<TipSearchResultDto>
    {
        public ILiMsgContext LiMsgContext { get; set; }
        public ILogger<TipSearcher> Logger { get; set; }

        public TipSearcher(ILiMsgContext liMsgContext, ILogger<TipSearcher> logger)
        {
            LiMsgContext = liMsgContext;
            Logger = logger;
        }

        public async Task<SearchResultSet<TipSearchResultDto>> Search(SearchQuery searchQuery, string sessionLanguage, SearchCondition[] conditions = null)
        {
            // The SQL text and its parameters come from the query builder, and the columns map
            // onto TipSearchResult properties by name.
            await LiMsgContext.Database.Connection.OpenAsync();
            var tipSearchResults = await LiMsgContext.Database.SqlQuery<TipSearchResult>(searchQuery.SqlString, searchQuery.Parameters.Cast<object>().ToArray())
                        .ToListAsync();
            var tipIdsInResults = tipSearchResults.Select(a => a.Id).ToArray();
            // The preference order is the query's language, then the session language, then
            // English. The first entry is null when the query named no language.
            var requestedLanguages = new[] { searchQuery.SpecifiedLanguage, sessionLanguage, SupportedUILanguages.English.ToString() };
            await LoadTipTypes(tipSearchResults);
            await LoadRelatedTipTexts(tipIdsInResults, tipSearchResults, requestedLanguages);
            await LoadRelatedMessageTypes(tipIdsInResults, tipSearchResults);
            // This must run after LoadRelatedMessageTypes, which fills RelatedMessageTypes on
            // every result.
            var relevantMessageTexts = await LoadRelevantMessageTexts(tipSearchResults);
            return new SearchResultSet<TipSearchResultDto>
            {
                Results = tipSearchResults.Select(tipSearchResult => CreateTipSearchResultDto(tipSearchResult, relevantMessageTexts, requestedLanguages)).ToArray(),
                TotalCount = tipSearchResults.FirstOrDefault()?.TotalCount ?? 0
            };
        }

        private async Task<List<TMessageText>> LoadRelevantMessageTexts(List<TipSearchResult> tipSearchResults)
        {
            var messageTypeIds = tipSearchResults.SelectMany(a => a.RelatedMessageTypes.Select(__ => __.Id)).ToList();
            return await LiMsgContext.MessageTexts.Include(_ => _.Language).Where(_ => messageTypeIds.Contains(_.MessageTypeId)).ToListAsync();
        }

        private async Task LoadTipTypes(List<TipSearchResult> tipSearchResults)
        {
            var tipTypeIdsInResults = tipSearchResults.Select(a => a.TipTypeId).Distinct().ToList();
            var tipTypes = await LiMsgContext.TipTypes.Where(_ => tipTypeIdsInResults.Contains(_.Id)).ToListAsync();
            foreach (var tip in tipSearchResults)
            {
                // FirstOrDefault leaves TipType null when no type with that id was loaded.
                tip.TipType = tipTypes.FirstOrDefault(tipType => tipType.Id == tip.TipTypeId);
            }
        }

        private async Task LoadRelatedTipTexts(ICollection<int> tipIds, List<TipSearchResult> tipSearchResults, string[] requestedLanguages)
        {
            var relatedTipTexts = await LiMsgContext.TipTexts.Include(_ => _.Language).Where(_ => tipIds.Contains(_.TipId)).ToListAsync();
            foreach (var tip in tipSearchResults)
            {
                // Texts are ordered by language preference, so the DTO later takes the first as
                // the tip's text.
                tip.TipTexts = relatedTipTexts.Where(tipText => tipText.TipId == tip.Id).OrderByLanguagePreference(requestedLanguages).ToList();
            }
        }

        private async Task LoadRelatedMessageTypes(ICollection<int> tipIds, List<TipSearchResult> tipSearchResults)
        {
            // Subgroup and group are included because the sorting here and
            // CreateLinkedMessageTypeDto read their names.
            var messageTypeTips = await LiMsgContext.MessageTypeTips.Include(messageTypeTip => messageTypeTip.MessageType.MessageSubgroup)
                                                                    .Include(messageTypeTip => messageTypeTip.MessageType.MessageSubgroup.MessageGroup).Where(messageTypeTip => tipIds.Contains(messageTypeTip.TipId)).ToListAsync();
            foreach (var tip in tipSearchResults)
            {
                // Message types are sorted by link priority, highest first, then by group name,
                // subgroup name and code. Distinct keeps each type at its first, highest-ranked
                // position when several links point to it.
                tip.RelatedMessageTypes = messageTypeTips.Where(messageTypeTip => messageTypeTip.TipId == tip.Id)
                                                          .OrderByDescending(a => a.Priority).ThenBy(a => a.MessageType.MessageSubgroup.MessageGroup.Name).ThenBy(a => a.MessageType.MessageSubgroup.Name).ThenBy(a => a.MessageType.Code)
                                                          .Select(messageTypeTip => messageTypeTip.MessageType).Distinct().ToList();
            }
        }

        private TipSearchResultDto CreateTipSearchResultDto(TipSearchResult tip, List<TMessageText> relevantMessageTexts, string[] requestedLanguages)
        {
            return new TipSearchResultDto
            {
                Id = tip.Id,
                TipTypeId = tip.TipTypeId,
                Text = tip.TipTexts.FirstOrDefault()?.Text,
                LinkedMessageTypes = tip.RelatedMessageTypes.Select(messageType => CreateLinkedMessageTypeDto(messageType, relevantMessageTexts, requestedLanguages)).ToArray()
            };
        }

        private LinkedMessageTypeDto CreateLinkedMessageTypeDto(TMessageType relatedMessageType, List<TMessageText> relevantMessageTexts, string[] requestedLanguages)
        {
            // One text per message type is chosen by language preference. Activation and
            // deactivation texts stay null when the type has none.
            var messageText = relevantMessageTexts.Where(a => a.MessageTypeId == relatedMessageType.Id).OrderByLanguagePreference(requestedLanguages).FirstOrDefault();
            return new LinkedMessageTypeDto
            {
                Id = relatedMessageType.Id,
                Group = relatedMessageType.MessageSubgroup.MessageGroup.Name,
                Subgroup = relatedMessageType.MessageSubgroup.Name,
                Code = relatedMessageType.Code,
                ActivationText = messageText?.ActivationText,
                DeactivationText = messageText?.DeactivationText
            };
        }
    }
}
