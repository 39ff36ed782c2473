/*
 * Serves HTTP endpoints that read, create, bulk-create, update and delete links between a message
 * type and a tip, where each link can also point to a LIUID and a component and carries a
 * priority. Query filters and orders the links in the database, then CreateMessageTypeTipDto turns
 * each one into a DTO and picks its texts by the user's UI language. Create and CreateBulk expand
 * each creation DTO into link entities through the mapper. They check each entity with
 * CheckIfLinkAlreadyExists and the taxonomy relation, and they write to the database only once, at
 * the end.
 */
using AutoMapper;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [Authorize]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class MessageTypeTipsController : Controller
    {
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }
        public IUserContextService UserContextService { get; }
        public IUserPreferencesService UserPreferencesLanguageService { get; }

        public MessageTypeTipsController(ILiMsgContext context, IMapper mapper, IUserContextService userContextService, IUserPreferencesService userPreferencesLanguageService)
        {
            Context = context;
            Mapper = mapper;
            UserContextService = userContextService;
            UserPreferencesLanguageService = userPreferencesLanguageService;
        }

        [HttpGet("")]
        [Authorize(Policy = "ViewTips")]
        public async Task<MessageTypeTipDto[]> Query([FromQuery] int? messageTypeId, [FromQuery] int? tipId)
        {
            if (!messageTypeId.HasValue && !tipId.HasValue)
            {
                // Cannot request ALL MessageTypeTips without parameters
                Response.StatusCode = 400; // Bad Request
                return null;
            }

            // The Include calls fetch the navigation properties that CreateMessageTypeTipDto reads
            // after the query has run. When a filter is null its Where clause passes every row, so
            // tipId=5 with no messageTypeId keeps every link of tip 5, and giving both filters
            // combines them with AND.
            var query = Context.MessageTypeTips
                .Include(_ => _.MessageType).Include(_ => _.MessageType.MessageTexts).Include(_ => _.MessageType.MessageSubgroup).Include(_ => _.MessageType.MessageSubgroup.MessageGroup)
                .Include(_ => _.Tip).Include(_ => _.Tip.TipTexts)
                .Where(_ => (tipId == null || _.TipId == tipId))
                .Where(_ => (messageTypeId == null || _.MessageTypeId == messageTypeId));

            if (messageTypeId.HasValue)
            {
                // This applies only when filtering by message type; lookups by tip alone skip it.
                // With a permitted level of 2, tips whose type level is 1, 2 or null are kept and
                // level 3 is dropped.
                query = query.Where(_ => _.Tip.TipType.Level == null || _.Tip.TipType.Level <= UserContextService.PermittedTipTypeLevel);
            }

            // Both branches put the highest priority first and differ only in how they break ties.
            var priorityOrderedQuery = query.OrderByDescending(_ => _.Priority);

            IOrderedQueryable<TMessageTypeTip> orderedQuery;
            if (messageTypeId.HasValue)
            {
                // Within one message type, tips of equal priority come out in tip id order.
                orderedQuery = priorityOrderedQuery.ThenBy(_ => _.TipId);
            }
            else
            {
                // One tip can be linked to many message types, so ties are grouped by group name,
                // then subgroup name, then message type code.
                orderedQuery = priorityOrderedQuery
                    .ThenBy(_ => _.MessageType.MessageSubgroup.MessageGroup.Name)
                    .ThenBy(_ => _.MessageType.MessageSubgroup.Name)
                    .ThenBy(_ => _.MessageType.Code);
            }

            // The query runs here, and everything after this works on the loaded list.
            var orderedMessageTypeTips = await orderedQuery.ToListAsync();

            // The language is read once per request and then reused for every item.
            var userUILanguage = await UserPreferencesLanguageService.GetUserUILanguage(UserContextService.UserName);
            return orderedMessageTypeTips.Select(messageTypeTip => CreateMessageTypeTipDto(messageTypeTip, userUILanguage)).ToArray();
        }

        /// <summary>
        /// This relies on MessageType, MessageTexts, Tip and TipTexts already being loaded by
        /// Query.
        /// </summary>
        private MessageTypeTipDto CreateMessageTypeTipDto(TMessageTypeTip messageTypeTip, string userUILanguage)
        {
            var messageTypeTipDto = Mapper.Map<MessageTypeTipDto>(messageTypeTip);

            // Update reads these same two DTO fields back into LiuidId and ComponentId.
            messageTypeTipDto.LinkedLiuid = messageTypeTip.LiuidId;
            messageTypeTipDto.LinkedComponent = messageTypeTip.ComponentId;

            // The texts are ordered with the user's language and English as preferences, and the
            // first one is taken. With no texts at all, FirstOrDefault gives null and the ?.
            // leaves both session texts null.
            var messageText = messageTypeTip.MessageType.MessageTexts.OrderByLanguagePreference(userUILanguage, Common.Constants.SupportedUILanguages.English.ToString()).FirstOrDefault();
            messageTypeTipDto.MessageType.ActivationTextForSession = messageText?.ActivationText;
            messageTypeTipDto.MessageType.DeactivationTextForSession = messageText?.DeactivationText;

            var tipText = messageTypeTip.Tip.TipTexts.OrderByLanguagePreference(userUILanguage, Common.Constants.SupportedUILanguages.English.ToString()).FirstOrDefault();
            messageTypeTipDto.Tip.TextForSession = tipText?.Text;

            return messageTypeTipDto;
        }

        [HttpGet("{id}")]
        [Authorize(Policy = "ViewTips")]
        public async Task<MessageTypeTipDto> Get(int id)
        {
            // Unlike Query, this maps the bare entity, with no includes and no session texts, and
            // it returns null rather than NotFound when the id is unknown.
            var messageTypeTip = await Context.MessageTypeTips.SingleOrDefaultAsync(_ => _.Id == id);
            if (messageTypeTip == null)
            {
                return null;
            }
            return Mapper.Map<MessageTypeTipDto>(messageTypeTip);
        }

        [HttpPost("")]
        [ValidateModelState]
        [Authorize(Policy = "LinkMessagesAndTips")]
        public async Task<ActionResult> Create([FromBody]MessageTypeTipCreationDto messageTypeTipCreationDto)
        {
            // One creation DTO can expand into several link entities, and all of them go through
            // the checks below.
            var createdMessageTypeTips = Mapper.Map<IEnumerable<TMessageTypeTip>>(messageTypeTipCreationDto);

            foreach (var messageTypeTip in createdMessageTypeTips)
            {
                var linkAlreadyExists = await CheckIfLinkAlreadyExists(messageTypeTip);
                if (linkAlreadyExists)
                {
                    // An early return here or at the 422 skips SaveChangesAsync, so entities added
                    // in earlier loop passes are not saved by this request.
                    return StatusCode(StatusCodes.Status409Conflict, "Tip already exist with the requested LIUID/Component link.");
                }

                // SingleAsync throws if the message type id does not exist. The LIUID and
                // component lookups use SingleOrDefaultAsync, so a null or unknown id passes null
                // to TaxonomyHelper.
                var messageType = await Context.MessageTypes
                    .Include(_ => _.Liuids)
                    .Include(_ => _.Components).SingleAsync(_ => _.Id == messageTypeTip.MessageTypeId);

                var linkLiuid = await Context.Liuids
                    .SingleOrDefaultAsync(_ => _.Id == messageTypeTip.LiuidId);
                var linkComponent = await Context.Components
                    .SingleOrDefaultAsync(_ => _.Id == messageTypeTip.ComponentId);

                // The caller can set IgnoreUnrelatedTaxonomyLinks to skip the taxonomy relation
                // check.
                if (!messageTypeTipCreationDto.IgnoreUnrelatedTaxonomyLinks && !TaxonomyHelper.IsRelatedToTaxonomy(messageType, linkLiuid, linkComponent))
                {
                    return StatusCode(StatusCodes.Status422UnprocessableEntity, "There is no relation between the message type and the chosen LIUID/Component.");
                }

                Context.MessageTypeTips.Add(messageTypeTip);
            }
            // A single save commits every link from the DTO together.
            await Context.SaveChangesAsync();
            return Ok();
        }

        [HttpPost("createBulk")]
        [ValidateModelState]
        [Authorize(Policy = "PerformBulkOperations")]
        public async Task<ActionResult> CreateBulk([FromBody]MessageTypeTipBulkCreationDto messageTypeTipBulkCreationDto)
        {
            var messageTypeTipBulkCreationDtoList = new List<MessageTypeTipCreationDto>(messageTypeTipBulkCreationDto.MessageTypeTips);

            bool unprocessableEntity = false;
            foreach (var messageTypeTipCreationDto in messageTypeTipBulkCreationDtoList)
            {
                var createdMessageTypeTips = Mapper.Map<IEnumerable<TMessageTypeTip>>(messageTypeTipCreationDto);
                foreach (var messageTypeTip in createdMessageTypeTips)
                {
                    var linkAlreadyExist = await CheckIfLinkAlreadyExists(messageTypeTip);
                    // Unlike Create, a duplicate here is skipped silently instead of failing the
                    // request.
                    if (!linkAlreadyExist)
                    {
                        var messageType = await Context.MessageTypes
                           .Include(_ => _.Liuids)
                           .Include(_ => _.Components).SingleAsync(_ => _.Id == messageTypeTip.MessageTypeId);

                        var linkLiuid = await Context.Liuids
                           .SingleOrDefaultAsync(_ => _.Id == messageTypeTip.LiuidId);
                        var linkComponent = await Context.Components
                            .SingleOrDefaultAsync(_ => _.Id == messageTypeTip.ComponentId);

                        if (!messageTypeTipCreationDto.IgnoreUnrelatedTaxonomyLinks && !TaxonomyHelper.IsRelatedToTaxonomy(messageType, linkLiuid, linkComponent))
                        {
                            // The flag does not stop the loop. After it, any flagged entity makes
                            // the whole request return 422 before saving, so none of the batch is
                            // written.
                            unprocessableEntity = true;
                        }

                        Context.MessageTypeTips.Add(messageTypeTip);
                    }
                }
            }

            if (unprocessableEntity)
            {
                return StatusCode(StatusCodes.Status422UnprocessableEntity, "There is no relation between the message type and the chosen LIUID/Component.");
            }

            await Context.SaveChangesAsync();
            return Ok();
        }

        /// <summary>
        /// A link counts as existing only when all four ids match, so the same tip and message type
        /// with a different LIUID or component counts as a new link.
        /// </summary>
        private async Task<bool> CheckIfLinkAlreadyExists(TMessageTypeTip toBeCreated)
        {
            var linkAlreadyExists = await Context.MessageTypeTips.AnyAsync(existing =>
                    existing.TipId == toBeCreated.TipId &&
                    existing.MessageTypeId == toBeCreated.MessageTypeId &&
                    existing.LiuidId == toBeCreated.LiuidId &&
                    existing.ComponentId == toBeCreated.ComponentId);

            return linkAlreadyExists;
        }

        [HttpPut("{id}")]
        [ValidateModelState]
        [Authorize(Policy = "ModifyMessagesAndTips")]
        public async Task<ActionResult> Update(int id, [FromBody]MessageTypeTipDto messageTypeTipDto)
        {
            // Only Priority and the two link ids are written; TipId and MessageTypeId stay as
            // stored.
            var messageTypeTip = await Context.MessageTypeTips.SingleOrDefaultAsync(_ => _.Id == id);
            if (messageTypeTip == null)
            {
                return NotFound();
            }

            messageTypeTip.Priority = messageTypeTipDto.Priority;
            // Update associations
            messageTypeTip.LiuidId = messageTypeTipDto.LinkedLiuid;
            messageTypeTip.ComponentId = messageTypeTipDto.LinkedComponent;

            await Context.SaveChangesAsync();
            return Ok();
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "ModifyMessagesAndTips")]
        public async Task<ActionResult> Delete(int id)
        {
            // An unknown id returns 404 and changes nothing.
            var messageTypeTip = await Context.MessageTypeTips.SingleOrDefaultAsync(_ => _.Id == id);
            if (messageTypeTip != null)
            {
                Context.MessageTypeTips.Remove(messageTypeTip);
                await Context.SaveChangesAsync();
                return Ok();
            }

            return NotFound();
        }
    }
}
