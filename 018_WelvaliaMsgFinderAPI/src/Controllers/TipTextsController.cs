/*
 * Exposes create, read, update and delete operations over tip texts through ILiMsgContext, with
 * AutoMapper converting between TTipText entities and TipTextDto. Reads need the ViewTips policy
 * and changes need ModifyTips. Every changing action loads or adds tracked entities, edits them in
 * memory and commits with a single SaveChangesAsync. Update can flag the other texts of the same
 * tip as questionable, ApproveAll clears that flag for a whole tip, and Delete keeps at least one
 * text on each tip.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class TipTextsController : Controller
    {
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }

        public TipTextsController(ILiMsgContext context, IMapper mapper)
        {
            Context = context;
            Mapper = mapper;
        }

        [HttpGet("{id}")]
        [Authorize(Policy = nameof(Common.Constants.Permission.ViewTips))]
        public async Task<TipTextDto> Get(int id)
        {
            TTipText tipText = await Context.TipTexts.SingleOrDefaultAsync(_ => _.Id == id);

            if (tipText is null)
            {
                // A missing id gives a null result here, while Update and Delete answer NotFound
                // for the same case.
                return null;
            }

            return Mapper.Map<TipTextDto>(tipText);
        }

        [HttpPost("")]
        [ValidateModelState]
        [Authorize(Policy = nameof(Common.Constants.Permission.ModifyTips))]
        public async Task<TipTextDto> Create([FromBody] TipTextDto tipTextDto)
        {
            TTipText tipText = Mapper.Map<TipTextDto, TTipText>(tipTextDto);

            Context.TipTexts.Add(tipText);

            await Context.SaveChangesAsync();

            // The entity is mapped back after the save, so values set on it during
            // SaveChangesAsync appear in the returned DTO.
            TipTextDto newTipText = Mapper.Map<TTipText, TipTextDto>(tipText);

            return newTipText;
        }

        [HttpPut("{id}")]
        [ValidateModelState]
        [Authorize(Policy = nameof(Common.Constants.Permission.ModifyTips))]
        public async Task<ActionResult> Update(int id, [FromBody] TipTextDto tipTextDto)
        {
            TTipText tipText = await Context.TipTexts.SingleOrDefaultAsync(_ => _.Id == id);

            if (tipText is null)
            {
                return NotFound();
            }

            // The DTO is mapped onto the entity only when Text or IsQuestionable differ. Other DTO
            // fields are then ignored as well; a request that only sets MarkOthersAsQuestionable
            // leaves the selected text unchanged.
            if (tipTextDto.Text != tipText.Text || tipTextDto.IsQuestionable != tipText.IsQuestionable)
            {
                // Overwrite current property values with the updated ones from the client
                // and apply the new values of the properties to the selected tip text.
                Mapper.Map(tipTextDto, tipText);
            }

            if (tipTextDto.MarkOthersAsQuestionable is true)
            {
                // Mark all other tip's texts as questionable.
                foreach (TTipText tipTextToMark in tipText.Tip.TipTexts.Where(a => a.Id != tipText.Id))
                {
                    tipTextToMark.IsQuestionable = true;
                }
            }

            // One save commits the edited text and the flagged siblings together.
            await Context.SaveChangesAsync();

            return Ok();
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = nameof(Common.Constants.Permission.ModifyTips))]
        public async Task<ActionResult> Delete(int id)
        {
            TTipText tipText = await Context.TipTexts.SingleOrDefaultAsync(_ => _.Id == id);

            if (tipText == null) return NotFound();

            // A count of 1 means this is the tip's only text. For a tip with two texts, the first
            // delete succeeds and a second delete is refused with 400.
            if (tipText.Tip.TipTexts.Count == 1)
            {
                return BadRequest("The last tip text of a tip cannot be deleted.");
            }

            Context.TipTexts.Remove(tipText);
            await Context.SaveChangesAsync();

            return Ok();
        }

        [HttpGet("")]
        [Authorize(Policy = nameof(Common.Constants.Permission.ViewTips))]
        public async Task<TipTextDto[]> Query([FromQuery] int? tipId)
        {
            if (tipId is null)
            {
                // A missing tipId throws instead of returning every tip text.
                throw new System.InvalidOperationException("A query for message texts without parameters is invalid.");
            }

            // The filter runs in the database through ToListAsync, and mapping happens afterwards
            // in memory. An unknown tipId gives an empty array.
            List<TTipText> queryResult = await Context.TipTexts
                .Where(tipText => tipText.TipId == tipId.Value)
                .ToListAsync();

            return queryResult
                .Select(message => Mapper.Map<TTipText, TipTextDto>(message))
                .ToArray();
        }

        [HttpPost("approveall")]
        [Authorize(Policy = nameof(Common.Constants.Permission.ModifyTips))]
        public async Task<ActionResult> ApproveAll([FromBody] int? tipId)
        {
            // The tip id is bound from the request body as a bare value, not from the route or
            // query.
            if (tipId is null)
            {
                throw new System.InvalidOperationException("Approval of tip texts without tip id is invalid.");
            }

            List<TTipText> queryResult = await Context.TipTexts
                .Where(tipText => tipText.TipId == tipId.Value)
                .ToListAsync();

            // Every text of the tip is cleared, including ones already approved. An unknown tipId
            // yields no rows, and the action still returns Ok.
            foreach (TTipText tipText in queryResult)
            {
                tipText.IsQuestionable = false;
            }

            await Context.SaveChangesAsync();

            return Ok();
        }
    }
}
