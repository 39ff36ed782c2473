/*
 * Serves tip endpoints: reading one tip with a level check against the current user, creating a
 * tip with its first text and message type links, updating, deleting, and two searches. Each
 * action carries its own authorization policy. Entity reads and writes go through the injected
 * context with the mapper converting DTOs, while the searches delegate to the search services and
 * turn any exception into 400 with its message.
 */
using Welvalia.MsgFinder.API.Services.Search;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using AutoMapper;
using System.Data.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class TipsController : Controller
    {
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }
        public ISearchService<TipSearchResultDto> TipSearchService { get; }
        public IFuzzySearchService<FuzzyTipSearchResultDto> FuzzyTipSearchService { get; }
        public IUserContextService UserContextService { get; }
        public IUserPreferencesService UserPreferencesService { get; }

        public TipsController(ILiMsgContext context, IMapper mapper,
            ISearchService<TipSearchResultDto> tipSearchService,
            IFuzzySearchService<FuzzyTipSearchResultDto> fuzzyTipSearchService,
            IUserContextService userContextService, IUserPreferencesService userPreferencesService)
        {
            Context = context;
            Mapper = mapper;
            TipSearchService = tipSearchService;
            FuzzyTipSearchService = fuzzyTipSearchService;
            UserContextService = userContextService;
            UserPreferencesService = userPreferencesService;
        }

        [HttpGet("{id}")]
        [Authorize(Policy = "ViewTips")]
        public async Task<TipDto> Get(int id)
        {
            var tip = await Context.Tips.Include(_ => _.TipType).SingleOrDefaultAsync(_ => _.Id == id);

            // A missing tip returns null rather than NotFound, leaving the response to the
            // framework's handling of a null result.
            if (tip == null)
            {
                return null;
            }

            // Tip types without a level are visible to any caller holding ViewTips; otherwise the
            // user's permitted level must reach it, so permitted 2 against level 3 gives 403.
            if (tip.TipType.Level != null && UserContextService.PermittedTipTypeLevel < tip.TipType.Level)
            {
                // The status is set directly because the action returns a TipDto rather than an
                // ActionResult.
                Response.StatusCode = (int) System.Net.HttpStatusCode.Forbidden;
                return null;
            }

            return Mapper.Map<TipDto>(tip);
        }

        [HttpPost]
        [ValidateModelState]
        [Authorize(Policy = "ModifyTips")]
        public async Task<ActionResult> Create([FromBody]TipDto tipDto)
        {
            if (tipDto.FirstTipText == null)
                return BadRequest("The first tip text is mandatory.");
            if (tipDto.FirstMessageTypeTip == null)
                return BadRequest("The first message type link is mandatory.");

            var tip = Mapper.Map<TTip>(tipDto);

            var firstTipText = Mapper.Map<TTipText>(tipDto.FirstTipText);
            tip.TipTexts.Add(firstTipText);

            // The DTO's message type links are mapped into a sequence of link entities, each
            // checked against the taxonomy before being attached.
            var firstMessageTypeTips = Mapper.Map<IEnumerable<TMessageTypeTip>>(tipDto.FirstMessageTypeTip);
            foreach (var firstMessageTypeTip in firstMessageTypeTips)
            {
                // SingleAsync throws when the message type id does not exist, while a missing
                // LIUID or component only yields null for the relation check.
                var messageType = await Context.MessageTypes.Include(_ => _.Liuids).Include(_ => _.Components).SingleAsync(_ => _.Id == firstMessageTypeTip.MessageTypeId);
                var liuid = Context.Liuids.SingleOrDefault(_ => _.Id == firstMessageTypeTip.LiuidId);
                var component = Context.Components.SingleOrDefault(_ => _.Id == firstMessageTypeTip.ComponentId);

                // Setting IgnoreUnrelatedTaxonomyLinks skips the check; otherwise an unrelated
                // LIUID or component stops creation with 422 before the tip is added or saved.
                if (!tipDto.IgnoreUnrelatedTaxonomyLinks && !TaxonomyHelper.IsRelatedToTaxonomy(messageType, liuid, component))
                {
                    return StatusCode(422, "There is no relation between the message type and the chosen LIUID/Component.");
                }

                tip.MessageTypeTips.Add(firstMessageTypeTip);
            }
            // Added once after the loop, so a tip with no links is stored as well.
            Context.Tips.Add(tip);

            // A freshly constructed token is never cancelled, so the save does not stop if the
            // request is aborted.
            await Context.SaveChangesAsync(new System.Threading.CancellationToken());

            return Ok(Mapper.Map<TipDto>(tip));
        }


        [HttpPut("{id}")]
        [ValidateModelState]
        [Authorize(Policy = "ModifyTips")]
        public async Task<ActionResult> Update(int id, [FromBody]TipDto tipDto)
        {
            var tip = await Context.Tips.SingleOrDefaultAsync(_ => _.Id == id);

            if (tip == null)
            {
                return NotFound();
            }

            // The DTO is copied onto the tracked tip and saved; no texts or links are loaded here,
            // and the response is 200 with no body.
            Mapper.Map(tipDto, tip);

            await Context.SaveChangesAsync(new System.Threading.CancellationToken());

            return Ok();
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "DeleteEntities")]
        public async Task<ActionResult> Delete(int id)
        {
            // Texts are loaded with the tip so they can be removed explicitly in the same save as
            // the tip.
            var tip = await Context.Tips
                .Include(_ => _.TipTexts)
                .SingleOrDefaultAsync(_ => _.Id == id);

            if (tip == null)
            {
                return NotFound();
            }
            
            Context.TipTexts.RemoveRange(tip.TipTexts);
            Context.Tips.Remove(tip);

            await Context.SaveChangesAsync(new System.Threading.CancellationToken());

            return Ok();
        }

        [HttpGet("search")]
        [Authorize(Policy = "SearchTips")]
        [ProducesResponseType(typeof(SearchResultSet<TipSearchResultDto>), 200)]
        public async Task<ActionResult> Search([FromQuery] SearchParametersDto parameters)
        {
            try
            {
                // The UI language is looked up by the current user name and passed to the search
                // service along with the query parameters.
                var uiLanguage = await UserPreferencesService.GetUserUILanguage(UserContextService.UserName);
                var results = await TipSearchService.Search(parameters, uiLanguage);
                return Ok(results);
            }
            catch(Exception ex)
            {
                // Any failure, including the preference lookup, becomes 400 carrying the exception
                // message.
                return BadRequest(ex.Message);
            }
        }
        
        [HttpGet("fuzzysearch")]
        [Authorize(Policy = "SearchTips")]
        [ProducesResponseType(typeof(SearchResultSet<TipSearchResultDto>), 200)]
        public async Task<ActionResult> FuzzySearch([FromQuery] FuzzySearchParametersDto parameters)
        {
            try
            {
                // The fuzzy search receives the user name itself instead of a resolved UI
                // language.
                var results = await FuzzyTipSearchService.Search(parameters, UserContextService.UserName);
                return Ok(results);
            }
            catch(Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
