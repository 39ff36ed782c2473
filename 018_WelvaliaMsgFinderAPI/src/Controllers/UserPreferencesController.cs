/*
 * Reads and updates the signed-in user's stored preferences. Each action finds the user row whose
 * AdName equals the user name from the user-context service. A read falls back to default
 * preferences for an unknown user, while the text-language and tip-type updates answer 400. The UI
 * language goes through the preferences service; text-language and tip-type visibility are set on
 * the user entity and then saved through the context.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using static System.String;
using System.Collections.Generic;
using System.Data.Entity;

namespace Welvalia.MsgFinder.API.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user, and responses use the NoCaching cache profile.
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class UserPreferencesController : Controller
    {
        public ILiMsgContext Context { get; }
        public IUserContextService UserContextService { get; }
        public IUserPreferencesService UserPreferencesService { get; }
        public IMapper Mapper { get; }
        
        public UserPreferencesController(ILiMsgContext context, IUserContextService userContextService, IUserPreferencesService userPreferencesService, IMapper mapper)
        {
            Context = context;
            UserContextService = userContextService;
            UserPreferencesService = userPreferencesService;
            Mapper = mapper;
        }

        [HttpGet]
        public async Task<UserPreferencesDto> Get()
        {
            // SingleOrDefaultAsync throws if more than one user shares the AdName and yields null
            // if none does.
            var user = await Context.Users.SingleOrDefaultAsync(_ => _.AdName == UserContextService.UserName);
            
            // An unknown user gets the mapping of a freshly constructed UserPreferences rather
            // than an error.
            if(user == null)
                return Mapper.Map<UserPreferencesDto>(new UserPreferences());

            return Mapper.Map<UserPreferencesDto>(user.UnpackUserPreferences());
        }

        [HttpPut("uilanguagewithdto")]
        public async Task<ActionResult> UpdateUILanguageWithDto([FromBody] UiLanguageDto language)
        {
            // Takes the language out of the DTO and reuses the plain-string endpoint, so both
            // routes share one validation and error path.
            return await UpdateUILanguage(language.Language);
        }

        [HttpPut("uilanguage")]
        public async Task<ActionResult> UpdateUILanguage([FromBody] string language)
        {
            try
            {
                // An invalid language is refused rather than replaced by the default, and a valid
                // one overwrites the stored language.
                await UserPreferencesService.SetUserUILanguage(userAdName: UserContextService.UserName,
                    language: language,
                    useDefaultOnInvalidInputLanguage: false,
                    overwriteStoredLanguage: true);
                return Ok();
            }
            catch (MsgFinderException)
            {
                return BadRequest("Failed to update language.");
            }
        }

        [HttpPut("textlanguages")]
        public async Task<ActionResult> UpdateTextLanguages([FromBody] Dictionary<int, bool> textLanguages)
        {
            var user = await Context.Users.SingleOrDefaultAsync(_ => _.AdName == UserContextService.UserName);

            if(user == null)
                return BadRequest();
                            
            // The posted dictionary, one bool per int key, replaces ShownTextLanguages as a whole
            // inside the callback, so keys left out of the request are not kept.
            user.SetUserPreference(_ =>
            {
                _.ShownTextLanguages = textLanguages;
            });

            // Changes reach the database only here; returning before this line would discard them.
            await Context.SaveChangesAsync();

            return Ok();
        }

        [HttpPut("tiptypes")]
        public async Task<ActionResult> UpdateTipTypes([FromBody] Dictionary<int, bool> tipTypes)
        {
            var user = await Context.Users.SingleOrDefaultAsync(_ => _.AdName == UserContextService.UserName);

            if(user == null)
                return BadRequest();
                            
            // Same pattern as the text languages: the whole ShownTipTypes map is replaced, then
            // saved.
            user.SetUserPreference(_ =>
            {
                _.ShownTipTypes = tipTypes;
            });

            await Context.SaveChangesAsync();

            return Ok();
        }
    }
}
