/*
 * An ASP.NET Core controller that reads, creates, updates, deletes, lists by message type and
 * bulk-approves message texts, converting between TMessageText entities and MessageTextDto through
 * the injected mapper. Every action uses the injected ILiMsgContext, whose tracked entities are
 * persisted by a save call near the end of each writing action. The class-level Authorize covers
 * all actions, writing actions also demand the ModifyMessages policy, and the NoCaching profile
 * applies throughout.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [Authorize]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class MessageTextsController : Controller
    {
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }

        public MessageTextsController(ILiMsgContext context, IMapper mapper)
        {
            Context = context;
            Mapper = mapper;
        }

        [HttpGet("{id}")]
        public async Task<MessageTextDto> Get(int id)
        {
            // The EF6 SingleOrDefaultAsync gives null when no row has this id and throws if
            // several do.
            var text = await Context.MessageTexts.SingleOrDefaultAsync(_ => _.Id == id);

            if (text != null)
            {
                var dto = Mapper.Map<MessageTextDto>(text);
                return dto;
            }

            // An unknown id returns null instead of a 404, which ASP.NET Core sends as 204 No
            // Content.
            return null;
        }

        [HttpPost]
        [ValidateModelState]
        [Authorize(Policy = "ModifyMessages")]
        public async Task<MessageTextDto> Create([FromBody]MessageTextDto messageTextDto)
        {
            var messageText = Mapper.Map<TMessageText>(messageTextDto);

            Context.MessageTexts.Add(messageText);
            await Context.SaveChangesAsync();

            // Mapping back after the save lets the reply carry any values the store filled in on
            // insert.
            return Mapper.Map<MessageTextDto>(messageText);
        }

        [HttpPut("{id}")]
        [ValidateModelState]
        [Authorize(Policy = "ModifyMessages")]
        [ProducesResponseType(404)]
        public async Task<ActionResult> Update(int id, [FromBody]MessageTextDto messageTextDto)
        {
            var messageText = await Context.MessageTexts.SingleOrDefaultAsync(_ => _.Id == id);
            if (messageText == null) return NotFound();

            // Mapping runs only when the activation text, deactivation text or questionable flag
            // differs, so a DTO that changes only other fields leaves the entity as it was.
            bool questionableChange = messageTextDto.IsQuestionable != messageText.IsQuestionable;
            if (messageTextDto.ActivationText != messageText.ActivationText ||
                messageTextDto.DeactivationText != messageText.DeactivationText ||
                questionableChange)
            {
                Mapper.Map(messageTextDto, messageText);
            }

            // Null or false skip this block. When it is true, every other text of the same message
            // type is flagged questionable, while the edited text keeps the flag taken from the
            // DTO.
            if (messageTextDto.MarkOthersAsQuestionable == true)
            {
                var otherMessageTexts = messageText.MessageType.MessageTexts
                    .Where(a => a.Id != messageText.Id)
                    .ToList();

                foreach (TMessageText message in otherMessageTexts)
                {
                    message.IsQuestionable = true;
                }
            }

            // A single save writes both the mapped edit and any sibling flags.
            await Context.SaveChangesAsync();

            return Ok();
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "ModifyMessages")]
        public async Task<ActionResult> Delete(int id)
        {
            var messageText = await Context.MessageTexts.SingleOrDefaultAsync(_ => _.Id == id);
            if (messageText == null) return NotFound();

            Context.MessageTexts.Remove(messageText);
            Context.SaveChanges();

            return Ok();
        }

        [HttpGet]
        public async Task<MessageTextDto[]> Query([FromQuery]int? messageTypeId)
        {
            // A missing messageTypeId throws instead of returning every message text.
            if (!messageTypeId.HasValue)
            {
                throw new System.InvalidOperationException("A query for message texts without parameters is invalid.");
            }

            var messageTexts = await Context.MessageTexts
                .Where(messageText => messageText.MessageTypeId == messageTypeId.Value)
                .ToListAsync();

            // Mapping happens in memory, after the filtered rows have been loaded.
            return messageTexts
                .Select(message => Mapper.Map<MessageTextDto>(message))
                .ToArray();
        }

        [HttpPost("approveall")]
        [Authorize(Policy = "ModifyMessages")]
        public async Task<ActionResult> ApproveAll([FromBody]int? messageTypeId)
        {
            // The body is a bare integer, so a request body of 5 approves all texts of type 5.
            if(messageTypeId == null)
            {
                throw new System.InvalidOperationException("Approval of message texts without message type id is invalid.");
            }
            var messageTexts = await Context.MessageTexts
                .Where(messageText => messageText.MessageTypeId == messageTypeId.Value)
                .ToListAsync();
            foreach(var messageText in messageTexts)
            {
                // An id with no texts matches nothing, and the action still returns Ok.
                messageText.IsQuestionable = false;
            }
            await Context.SaveChangesAsync();

            return Ok();
        }
    }
}
