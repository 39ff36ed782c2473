/*
 * Answers a batch lookup of message codes. It checks the tip filter, drops duplicate requests,
 * falls back to a default language, and then builds one MessageTypeDto per code found in the
 * database. LoadMessageTypes must run first, because LoadMessageTexts and LoadTips take the ids it
 * yields and write text and tip data into the same DTO objects in place. All queries go through
 * the injected context and are awaited one after another. A requested code that matches no row is
 * left out of the response.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.External.Services.MessageTypeBatch
{
    public class MessageTypeBatchService : IMessageTypeBatchService
    {
        /// <summary>
        /// Injected data context; every query in this class runs against it.
        /// </summary>
        private ILiMsgContext Context { get; }

        public MessageTypeBatchService(ILiMsgContext context)
        {
            this.Context = context;
        }

        public async Task<BatchResponseDto> PerformMessageTypeBatchRequestAsync(BatchRequestDto batchRequestDto)
        {
            // perform validation
            if (batchRequestDto.TipFilter?.Liuid != null)
            {
                // The check fires only when a liuid is also set; a component alone, or neither,
                // passes before any database work is done.
                if (batchRequestDto.TipFilter?.Component != null)
                {
                    throw new ExternalException("Specifying both liuid and component in tipfilter is invalid.");
                }
            }

            // remove duplicates based on groupname, subgroupname and code
            IEnumerable<MessageTypeRequestDto> distinctMessageTypes = batchRequestDto.MessageTypes.GroupBy(o => new {o.GroupName, o.SubgroupName, o.Code}).Select(grouping => grouping.First());

            // add default value for requested languages
            if (batchRequestDto.Languages == null || !batchRequestDto.Languages.Any())
            {
                // An empty or missing language list falls back to lower-cased English, so the text
                // lookups below always have at least one language to match.
                batchRequestDto.Languages = new[] {SupportedUILanguages.English.ToString().ToLower()};
            }

            // The grouping above is lazy and runs when LoadMessageTypes enumerates it. Its keys
            // compare strings exactly, so two requests for the same code whose group names differ
            // only in case both survive.
            var messageTypeDtos = await this.LoadMessageTypes(batchRequestDto, distinctMessageTypes);
            // Holds only the ids of types that were found, in request order; an empty array makes
            // the text and tip queries return no rows.
            var messageTypeIds = messageTypeDtos.Select(o => o.Id).ToArray();

            // Both steps query the shared context and fill the DTOs built above, so they run in
            // turn after LoadMessageTypes.
            await this.LoadMessageTexts(batchRequestDto, messageTypeIds, messageTypeDtos);
            await this.LoadTips(batchRequestDto, messageTypeIds, messageTypeDtos);

            return new BatchResponseDto(messageTypeDtos.ToArray());
        }

        /// <summary>
        /// Runs one query per distinct request, in sequence. A null result is skipped, so the list
        /// can be shorter than the request but keeps its order.
        /// </summary>
        private async Task<List<MessageTypeDto>> LoadMessageTypes(BatchRequestDto batchRequestDto, IEnumerable<MessageTypeRequestDto> distinctMessageTypes)
        {
            List<MessageTypeDto> messageTypeDtos = new List<MessageTypeDto>();
            foreach (MessageTypeRequestDto requestedMessageType in distinctMessageTypes)
            {
                MessageTypeDto messageTypeDto = await this.GetMessageTypeAsync(requestedMessageType, batchRequestDto);
                if (messageTypeDto != null)
                {
                    messageTypeDtos.Add(messageTypeDto);
                }
            }

            return messageTypeDtos;
        }

        private async Task<MessageTypeDto> GetMessageTypeAsync(MessageTypeRequestDto requestedMessageType, BatchRequestDto batchRequestDto)
        {
            // A "0x" prefix parses the rest as hex, so "0x1A" gives 26, the same as "26". Any
            // other string is parsed as decimal, so "0X1A" or a non-numeric code makes long.Parse
            // throw.
            long code = requestedMessageType.Code.StartsWith("0x") ? long.Parse(requestedMessageType.Code.Substring(2), NumberStyles.HexNumber) : long.Parse(requestedMessageType.Code);

            // Stored group and subgroup names are lower-cased before comparing, while the
            // requested names are used as given. The code match is numeric.
            var query = this.Context.MessageTypes.Include(_ => _.MessageSubgroup).Include(_ => _.MessageSubgroup.MessageGroup)
                .Where(_ => _.MessageSubgroup.MessageGroup.Name.ToLower().Equals(requestedMessageType.GroupName) &&
                            _.MessageSubgroup.Name.ToLower().Equals(requestedMessageType.SubgroupName) && _.Code == code);
            // Taxonomy links are eager-loaded only under this flag, and the mapping below reads
            // them under the same flag, so the two checks must stay in step.
            if (batchRequestDto.IncludeTaxonomy)
            {
                query = query.Include(_ => _.Liuids).Include(_ => _.Components);
            }
            
            TMessageType messageType = await query.FirstOrDefaultAsync();
            if (messageType == null)
            {
                return null;
            }

            // A missing DefineName becomes an empty string, while a missing Spn or Fmi stays null.
            MessageTypeDto messageTypeDto = new MessageTypeDto
            {
                Id = messageType.Id,
                DecCode = messageType.CodeAsString,
                HexCode = messageType.CodeAsHexString,
                DefineName = messageType.DefineName ?? string.Empty,
                Spn = messageType.Spn?.ToString(),
                Fmi = messageType.Fmi?.ToString(),
                GroupName = messageType.MessageSubgroup.MessageGroup.Name,
                SubgroupName = messageType.MessageSubgroup.Name
            };
            if (batchRequestDto.IncludeTaxonomy)
            {
                messageTypeDto.LinkedLiuids = messageType.Liuids.Select(o => o.FullPath).ToArray();
                messageTypeDto.LinkedComponents = messageType.Components.Select(o => o.FullPath).ToArray();
            }

            return messageTypeDto;
        }

        /// <summary>
        /// Fetches texts for all found types in one query, limited to the requested languages, then
        /// picks one text per type in memory. The pick orders that type's texts with
        /// OrderByLanguagePreference over the requested languages and takes the first. A type with
        /// no text in any requested language keeps MessageText null.
        /// </summary>
        private async Task LoadMessageTexts(BatchRequestDto batchRequestDto, int[] messageTypeIds, List<MessageTypeDto> messageTypeDtos)
        {
            List<TMessageText> messageTexts = await this.Context.MessageTexts.Include(_ => _.Language).Where(_ => messageTypeIds.Contains(_.MessageTypeId))
                .Where(_ => batchRequestDto.Languages.Contains(_.Language.EnglishName)).ToListAsync();

            foreach (MessageTypeDto messageTypeDto in messageTypeDtos)
            {
                TMessageText messageText = messageTexts.Where(o => o.MessageTypeId == messageTypeDto.Id).OrderByLanguagePreference(batchRequestDto.Languages).FirstOrDefault();
                if (messageText != null)
                {
                    messageTypeDto.MessageText = new MessageTextDto
                    {
                        ActivationText = messageText.ActivationText,
                        DeactivationText = messageText.DeactivationText,
                        Language = messageText.Language.EnglishName
                    };
                }
            }
        }

        private async Task LoadTips(BatchRequestDto batchRequestDto, int[] messageTypeIds, List<MessageTypeDto> messageTypeDtos)
        {
            // When tips are not requested, only HasLinkedTips is set, from one grouped query of
            // the type ids that have any tip. LinkedTips stays null, and the tip filter and its
            // paths are not checked.
            if (!batchRequestDto.IncludeTips)
            {
                var messageTypeIdsWithTips = await this.Context.MessageTypeTips.Where(_ => messageTypeIds.Contains(_.MessageTypeId)).GroupBy(_ => _.MessageTypeId)
                    .Select(_ => _.Key).ToListAsync();

                foreach (MessageTypeDto messageTypeDto in messageTypeDtos)
                {
                    messageTypeDto.HasLinkedTips = messageTypeIdsWithTips.Contains(messageTypeDto.Id);
                }

                return;
            } 

            // An unknown liuid or component path throws here; a null path yields null, which is
            // handed on to IsRelatedToTaxonomy.
            TLiuid filterLiuid = await this.GetTaxonomyItem(this.Context.Liuids, batchRequestDto.TipFilter?.Liuid);
            TComponent filterComponent = await this.GetTaxonomyItem(this.Context.Components, batchRequestDto.TipFilter?.Component);

            // All tip links for all found types are loaded at once, together with their tip type,
            // liuid and component, so the per-type filtering below runs in memory.
            List<TMessageTypeTip> messageTypeTips = await this.Context.MessageTypeTips.Include(_ => _.Tip).Include(_ => _.Tip.TipType).Include(_ => _.Liuid)
                .Include(_ => _.Component).Where(_ => messageTypeIds.Contains(_.MessageTypeId)).ToListAsync();
            
            // Texts are fetched once per distinct tip, even when a tip is linked to several
            // message types.
            IEnumerable<int> tipIds = messageTypeTips.Select(o => o.TipId).Distinct();
            List<TTipText> tipTexts = await this.Context.TipTexts.Include(_ => _.Language).Where(_ => tipIds.Contains(_.TipId))
                .Where(_ => batchRequestDto.Languages.Contains(_.Language.EnglishName)).ToListAsync();

            foreach (MessageTypeDto messageTypeDto in messageTypeDtos)
            {
                // A null TipTypes lets every tip through, but an empty array lets none through.
                messageTypeDto.LinkedTips = messageTypeTips.Where(o => o.MessageTypeId == messageTypeDto.Id)
                    .Where(o => batchRequestDto.TipFilter?.TipTypes == null || batchRequestDto.TipFilter.TipTypes.Contains(o.Tip.TipType.Code))
                    .Where(o => o.IsRelatedToTaxonomy(filterLiuid, filterComponent)).Select(messageTypeTip => this.GetLinkedTip(messageTypeTip, batchRequestDto, tipTexts)).ToArray();

                // Here the flag reflects the filtered tips, so a type whose tips are all filtered
                // out reports false, unlike the branch above.
                messageTypeDto.HasLinkedTips = messageTypeDto.LinkedTips.Any();
            }
        }

        /// <summary>
        /// Resolves a taxonomy entry by exact FullPath. The error text drops the first letter of
        /// the type name and lower-cases the rest, so TLiuid gives "liuid".
        /// </summary>
        private async Task<T> GetTaxonomyItem<T>(DbSet<T> taxonomyDbSet, string fullPath) where T : TTaxonomyItem
        {
            if (fullPath == null)
            {
                return null;
            }

            T taxonomyItem = await taxonomyDbSet.FirstOrDefaultAsync(_ => _.FullPath == fullPath);
            if (taxonomyItem == null)
            {
                throw new ExternalException($"A {typeof(T).Name.Substring(1).ToLower()} with the specified path '{fullPath}' does not exist.");
            }

            return taxonomyItem;
        }

        private LinkedTipDto GetLinkedTip(TMessageTypeTip messageTypeTip, BatchRequestDto batchRequestDto, IEnumerable<TTipText> tipTexts)
        {
            // The text is chosen the same way as message texts; if there is none in the requested
            // languages, TipText is null.
            TTipText tipText = tipTexts.Where(o => o.TipId == messageTypeTip.TipId).OrderByLanguagePreference(batchRequestDto.Languages).FirstOrDefault();

            return new LinkedTipDto
            {
                Id = messageTypeTip.TipId,
                TipText = tipText == null ? null : new TipTextDto
                {
                    Text = tipText.Text,
                    Language = tipText.Language.EnglishName
                },
                Priority = messageTypeTip.Priority,
                TipType = messageTypeTip.Tip.TipType.Code,
                Liuid = messageTypeTip.Liuid?.FullPath,
                Component = messageTypeTip.Component?.FullPath
            };
        }
    }
}
