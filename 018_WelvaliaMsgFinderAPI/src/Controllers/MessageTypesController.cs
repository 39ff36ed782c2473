/*
 * Serves message types over HTTP: look one up by group, subgroup and code or by id, create,
 * update, delete, search, and propose a free code for a subgroup. Each database read and write
 * goes through Context, and Mapper converts between entities and DTOs; the linked liuid and
 * component ids on outgoing DTOs are filled in separately from the mapping. Create and Update turn
 * any exception into a 400 carrying the innermost exception's message. GenerateCode derives a
 * candidate from the subgroup's existing codes and then rejects it if it falls outside the
 * subgroup's min/max range.
 */
using Welvalia.MsgFinder.API.Services.Search;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using AutoMapper;
using System.Linq;
using System.Linq.Expressions;

namespace Welvalia.MsgFinder.API.Controllers
{
    /// <summary>
    /// The MessageType-RsetFul controller.
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class MessageTypesController : Controller
    {
        /// <summary>
        /// Data context shared by every action; changes made in an action are written only by its
        /// SaveChangesAsync call.
        /// </summary>
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }
        public ISearchService<MessageTypeSearchResultDto> MessageTypeSearchService { get; }
        public IAdditionalInfoProcessor AdditionalInfoProcessor { get; }
        public IUserContextService UserContextService { get; }
        public IUserPreferencesService UserPreferencesService { get; }

        public MessageTypesController(ILiMsgContext context, IMapper mapper, ISearchService<MessageTypeSearchResultDto> messageTypeSearchService, IAdditionalInfoProcessor additionalInfoProcessor, IUserContextService userContextService, IUserPreferencesService userPreferencesService)
        {
            Context = context;
            Mapper = mapper;
            MessageTypeSearchService = messageTypeSearchService;
            AdditionalInfoProcessor = additionalInfoProcessor;
            UserContextService = userContextService;
            UserPreferencesService = userPreferencesService;
        }

        [HttpGet("GetByGroupSubgroupAndCode")]
        [Produces(typeof(MessageTypeDto))]
        [ProducesResponseType(statusCode: 404)]
        [ProducesResponseType(statusCode: 409)]
        public async Task<IActionResult> GetByGroupSubgroupAndCode(string groupName, string subgroupName, string code)
        {
            // A blank group, subgroup or code cannot name a message type, so it is reported as 404.
            if (string.IsNullOrWhiteSpace(groupName) || string.IsNullOrWhiteSpace(subgroupName) || string.IsNullOrWhiteSpace(code)) return NotFound();

            // The includes load the subgroup and its group so both names can be matched; the code
            // filter is added below depending on the input's format.
            var query = Context.MessageTypes
                .Include(_ => _.MessageSubgroup)
                .Include(_ => _.MessageSubgroup.MessageGroup)
                .Where(_ => _.MessageSubgroup.Name == subgroupName && _.MessageSubgroup.MessageGroup.Name == groupName);
                
            // The prefix check is case-sensitive, so "0X1A" is not treated as hex and is compared
            // against CodeAsString instead.
            if (code.StartsWith("0x"))
            {
                // Normalizes hex input to eight upper-case digits, e.g. "0x1a2b" becomes "1a2b",
                // then "1A2B", then "00001A2B", then "0x00001A2B"; input longer than eight digits
                // is not shortened.
                var formattedCode = code.Substring(2).ToUpper().PadLeft(8, '0').Insert(0, "0x");
                query = query.Where(_ => _.CodeAsHexString == formattedCode);
            }
            else
            {
                query = query.Where(_ => _.CodeAsString == code);
            }


            // All matches are loaded so the count can tell "none" from "several".
            var result = await query.ToListAsync();

            if (!result.Any()) return NotFound();

            // Several types sharing group, subgroup and code give 409 rather than an arbitrary
            // pick.
            if (result.Count > 1) return Conflict();

            var messageType = result.Single();
            var messageTypeDto = Mapper.Map<MessageTypeDto>(messageType);
            // Linked ids are copied from the entity's navigation collections after mapping, as
            // arrays of ids only.
            messageTypeDto.LinkedLiuids = messageType.Liuids.Select(liuid => liuid.Id).ToArray();
            messageTypeDto.LinkedComponents = messageType.Components.Select(component => component.Id).ToArray();

            return Ok(messageTypeDto);
        }

        // GET: api/messageTypes/2
        [HttpGet("{id}")]
        public async Task<MessageTypeDto> Get(int id)
        {
            // When no row matches, the action returns null, which ASP.NET Core sends as 204 No
            // Content rather than 404.
            var messageType = await Context.MessageTypes.SingleOrDefaultAsync(_ => _.Id == id);

            if (messageType == null) return null;

            var messageTypeDto = Mapper.Map<MessageTypeDto>(messageType);
            messageTypeDto.LinkedLiuids = messageType.Liuids.Select(liuid => liuid.Id).ToArray();
            messageTypeDto.LinkedComponents = messageType.Components.Select(component => component.Id).ToArray();

            return messageTypeDto;
        }

        // POST api/messageTypes
        [HttpPost("")]
        [Authorize(Policy = "ModifyMessages")]
        [ValidateModelState]
        [ProducesResponseType(typeof(MessageTypeDto), 200)]
        [ProducesResponseType(typeof(string), 400)]
        public async Task<ActionResult> Create([FromBody] MessageTypeDto messageTypeDto)
        {
            try
            {
                // Uniqueness is checked only when a define name is given, so any number of types
                // may have a null define name.
                if (messageTypeDto.DefineName != null)
                {
                    var duplicatedDefineName = Context.MessageTypes.Any(_ => _.DefineName == messageTypeDto.DefineName);
                    if (duplicatedDefineName) return BadRequest($"Cannot create message type because the define name '{messageTypeDto.DefineName}' is already in use.");
                }

                var subgroup = await Context.MessageSubgroups.Include(_ => _.MessageGroup).FirstOrDefaultAsync(_ => _.Id == messageTypeDto.MessageSubgroupId);
                if (subgroup == null) return BadRequest($"A subgroup with id {messageTypeDto.MessageSubgroupId} does not exist.");

                // Both bounds are inclusive; the error shows the code as eight hex digits, e.g. 26
                // appears as 0x0000001A.
                if (messageTypeDto.Code < subgroup.MinMessageTypeCode || messageTypeDto.Code > subgroup.MaxMessageTypeCode)
                    return BadRequest($"The message code 0x{messageTypeDto.Code:X8} is invalid for subgroup '{subgroup.Name}' in group '{subgroup.MessageGroup.Name}'.");

                // Range is checked before prohibition, so an out-of-range code in a prohibited
                // subgroup yields 400, not 409.
                if (subgroup.IsNewMessageTypeProhibited) return Conflict($"The subgroup '{subgroup.MessageGroup.Name}/{subgroup.Name} does not allow the creation of new message types.");

                var messageType = Mapper.Map<TMessageType>(messageTypeDto);
                foreach (var linkedLiuidId in messageTypeDto.LinkedLiuids)
                {
                    // Single throws for an unknown id; the catch below turns that into a 400 and
                    // nothing is saved.
                    messageType.Liuids.Add(Context.Liuids.Single(_ => _.Id == linkedLiuidId));
                }

                foreach (var linkedComponentId in messageTypeDto.LinkedComponents)
                {
                    messageType.Components.Add(Context.Components.Single(_ => _.Id == linkedComponentId));
                }

                // Only one initial text can be supplied; it is saved together with the new type.
                if (messageTypeDto.FirstMessageText != null)
                {
                    var messageText = Mapper.Map<TMessageText>(messageTypeDto.FirstMessageText);
                    messageType.MessageTexts.Add(messageText);
                }

                Context.MessageTypes.Add(messageType);
                await Context.SaveChangesAsync();
                return Ok(Mapper.Map<MessageTypeDto>(messageType));
            }
            catch (Exception ex)
            {
                // GetBaseException walks InnerException to the innermost error, so the client sees
                // the root message rather than a wrapper's.
                return BadRequest(ex.GetBaseException().Message);
            }
        }

        // PUT api/messageTypes/2
        [HttpPut("{id}")]
        [Authorize(Policy = "ModifyMessages")]
        [ValidateModelState]
        public async Task<ActionResult> Update(int id, [FromBody] MessageTypeDto messageTypeDto)
        {
            try
            {
                var messageType = Context.MessageTypes.SingleOrDefault(_ => _.Id == id);
                if (messageType == null) return NotFound();

                if (messageTypeDto.DefineName != null)
                {
                    // The type being updated is excluded, so keeping its own define name is not a
                    // conflict.
                    var duplicatedBfcNo = Context.MessageTypes.Where(_ => _.Id != id).Any(_ => _.DefineName == messageTypeDto.DefineName);
                    if (duplicatedBfcNo) return BadRequest($"Cannot update message type because the define name '{messageTypeDto.DefineName}' is already in use.");
                }

                // Spn and Fmi must be given together or both left empty; e.g. Spn set with Fmi
                // null is rejected.
                if (messageTypeDto.Spn.HasValue != messageTypeDto.Fmi.HasValue)
                {
                    return BadRequest("Cannot update message type because spn and fmi can not be set partially.");
                }

                // Maps onto the tracked entity in place, so the changed properties are saved by
                // the SaveChangesAsync below.
                Mapper.Map<MessageTypeDto, TMessageType>(messageTypeDto, messageType);

                // Ids in the DTO that match no liuid are dropped by this Where, whereas Create
                // throws on them.
                UpdateLinkedTaxonomyItems(
                    alreadyLinkedItems: messageType.Liuids,
                    newLinkedItems: Context.Liuids.Where(_ => messageTypeDto.LinkedLiuids.Contains(_.Id)).ToList(),
                    relationCreator: liuidId => messageType.Liuids.Add(Context.Liuids.Single(_ => _.Id == liuidId)),
                    relationRemover: liuidId => messageType.Liuids.Remove(Context.Liuids.Single(_ => _.Id == liuidId))
                );

                UpdateLinkedTaxonomyItems(
                    alreadyLinkedItems: messageType.Components,
                    newLinkedItems: Context.Components.Where(_ => messageTypeDto.LinkedComponents.Contains(_.Id)).ToList(),
                    relationCreator: componentId => messageType.Components.Add(Context.Components.Single(_ => _.Id == componentId)),
                    relationRemover: componentId => messageType.Components.Remove(Context.Components.Single(_ => _.Id == componentId))
                );

                await Context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Computes a set difference and applies it through the callbacks; e.g. linked {1,2} and
        /// wanted {2,3} adds 3 and removes 1. Membership uses Contains on the items themselves, so
        /// matching relies on the equality of the entity objects.
        /// </summary>
        private static void UpdateLinkedTaxonomyItems<TItem>(ICollection<TItem> alreadyLinkedItems, ICollection<TItem> newLinkedItems, Action<int> relationCreator, Action<int> relationRemover)
            where TItem : TTaxonomyItem
        {
            // Both lists are materialized before any callback runs, because the callbacks change
            // alreadyLinkedItems, which the second query enumerates.
            var itemsToAdd = newLinkedItems.Where(item => !alreadyLinkedItems.Contains(item)).ToList();
            var itemsToRemove = alreadyLinkedItems.Where(item => !newLinkedItems.Contains(item)).ToList();

            foreach (var item in itemsToAdd) relationCreator(item.Id);
            foreach (var item in itemsToRemove) relationRemover(item.Id);
        }

        // DELETE api/messageTypes/2
        [HttpDelete("{id}")]
        [Authorize(Policy = "DeleteEntities")]
        public async Task<ActionResult> Delete(int id)
        {
            // The collections are loaded so their rows are available for removal and the links are
            // known when the type is removed.
            var messageType = await Context.MessageTypes
                .Include(_ => _.Liuids)
                .Include(_ => _.Components)
                .Include(_ => _.MessageTexts)
                .Include(_ => _.MessageTypeTips)
                .SingleOrDefaultAsync(_ => _.Id == id);

            if (messageType == null) return NotFound();

            // Texts and tips are deleted as rows of their own; liuids and components are loaded
            // but not removed.
            Context.MessageTexts.RemoveRange(messageType.MessageTexts);
            Context.MessageTypeTips.RemoveRange(messageType.MessageTypeTips);

            Context.MessageTypes.Remove(messageType);

            await Context.SaveChangesAsync();
            return Ok();
        }

        // GET api/messagetypes/search
        [HttpGet("search")]
        [ProducesResponseType(typeof(SearchResultSet<MessageTypeSearchResultDto>), 200)]
        public async Task<ActionResult> Search([FromQuery]SearchParametersDto parameters)
        {
            try
            {
                // Search results are produced in the current user's preferred UI language.
                string languageTag = await UserPreferencesService.GetUserUILanguage(UserContextService.UserName);
                var response = await MessageTypeSearchService.Search(parameters, languageTag);
                // The response is post-processed in place with the same parameters before it is
                // returned.
                AdditionalInfoProcessor.Process(response, parameters);
                return Ok(response);
            }
            catch (Exception ex)
            {
                // Here only the outer exception's message is returned, unlike Create and Update.
                return BadRequest(ex.Message);
            }
        }

        // GET api/messagetypes/generatecode
        [HttpGet("generatecode")]
        [Authorize(Policy = "ModifyMessages")]
        [ProducesResponseType(typeof(long), 200)]
        public async Task<ActionResult> GenerateCode([FromQuery] int subgroupId)
        {
            var subgroup = await Context.MessageSubgroups.SingleOrDefaultAsync(_ => _.Id == subgroupId);
            // A missing subgroup gives 400, not 404.
            if (subgroup == null) return BadRequest();

            var code = GenerateCodeForSubgroup(subgroup);
            // The candidate is checked against the range here because GenerateCodeForSubgroup can
            // return a code above the maximum.
            return IsInRange(code, subgroup) ? (ActionResult)new ObjectResult(code) : BadRequest("No unused code available in range.");
        }

        private static long GenerateCodeForSubgroup(TMessageSubgroup subgroup)
        {
            // An empty subgroup starts at its minimum code.
            if (!subgroup.MessageTypes.Any()) return subgroup.MinMessageTypeCode;

            // Gap mode: with minimum 100 and codes {100, 101, 103}, the lowest code without a
            // successor is 101, so 102 is returned; if 100 is unused, 100 is returned. Otherwise
            // the highest code plus one is used, e.g. {100, 103} gives 104.
            if (subgroup.UseFirstGapForNextMessageType)
            {
                //return the next code which doesn't exist, this means looping ascending through existing codes until there is no next code existing in the messagetypes
                if (subgroup.MessageTypes.All(messageType => messageType.Code != subgroup.MinMessageTypeCode)) return subgroup.MinMessageTypeCode;
                // For each code in ascending order this scans all codes for its successor, so the
                // work grows with the square of the subgroup's size.
                var maxSequentialMessageTypeCode = subgroup.MessageTypes.OrderBy(messageType => messageType.Code).First(messageType => subgroup.MessageTypes.All(otherMessageType => otherMessageType.Code != messageType.Code + 1));
                return maxSequentialMessageTypeCode.Code + 1;
            }
            else
            {
                //return the next code of the highest currently in use
                return subgroup.MessageTypes.Max(a => a.Code) + 1;
            }
        }

        /// <summary>
        /// Inclusive on both ends; e.g. with maximum 105 and code 105 in use, the next-code rule
        /// gives 106, which fails here.
        /// </summary>
        private static bool IsInRange(long code, TMessageSubgroup subgroup)
        {
            return code >= subgroup.MinMessageTypeCode && code <= subgroup.MaxMessageTypeCode;
        }
    }
}
