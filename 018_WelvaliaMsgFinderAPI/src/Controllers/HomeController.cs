/*
 * Serves session-level endpoints: a liveness ping, two ways to log in, setting the session
 * language, backend version info and help links. Login hands the query values to
 * LoginService.LegacyLogin. LoginWin relies on Windows authentication and picks a language through
 * DetermineSessionLanguage. Help resources are read from options once, in the constructor, and
 * combined on each request with the UI language stored for the current user.
 */
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class HomeController : Controller
    {
        public IUserPreferencesService UserPreferencesService { get; }
        public ILoginService LoginService { get; }
        public IHostingEnvironment HostingEnvironment { get; }
        public IVersionRetriever VersionRetriever { get; }
        public HelpResources HelpResources { get; }
        public IMapper Mapper { get; }
        public IUserContextService UserContextService { get; }

        public HomeController(IUserPreferencesService userPreferencesService, ILoginService loginService, IHostingEnvironment hostingEnvironment, IVersionRetriever versionRetriever, IOptions<HelpResources> helpResourcesAccessor, IMapper mapper, IUserContextService userContextService)
        {
            UserPreferencesService = userPreferencesService;
            LoginService = loginService;
            HostingEnvironment = hostingEnvironment;
            VersionRetriever = versionRetriever;
            Mapper = mapper;
            UserContextService = userContextService;
            // The options value is read once here, and every action of this controller instance
            // uses that copy.
            HelpResources = helpResourcesAccessor.Value;
        }

        [HttpGet("ping")]
        public string Ping()
        {
            return "pong";
        }

        [HttpGet("login")]
        [HttpPost("login")]
        public async Task<ActionResult> Login([FromQuery] string user,
                                         [FromQuery(Name = "first_name")] string firstName,
                                         [FromQuery(Name = "last_name")] string lastName,
                                         [FromQuery(Name = "short_name")] string shortName,
                                         [FromQuery] string email,
                                         [FromQuery(Name = "secured_entities")] string securedEntities,
                                         [FromQuery(Name = "authenticity_token")] string authenticityToken,
                                         [FromQuery(Name = "session_language")] string sessionLanguage)
        {
            // Only user and authenticity_token are required; every other query value may be null
            // and is passed on unchanged.
            if (user == null || authenticityToken == null)
            {
                return BadRequest("Login requires user and authenticity_token.");
            }

            HttpContext.User = null; // erases authentification from forced login
            var success = await (LoginService.LegacyLogin(user, firstName, lastName, shortName, email, securedEntities, sessionLanguage, authenticityToken));
            // A failed login only sets the status code here; success and failure both return the
            // same local redirect to the search page below.
            if (!success) HttpContext.Response.StatusCode = 401;

            return LocalRedirect("/message_types/search");
        }

        [HttpGet("loginwin")]
        [Microsoft.AspNetCore.Authorization.Authorize(AuthenticationSchemes = "Windows")]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "WindowsAuthentication")]
        public async Task<ActionResult> LoginWin([FromQuery] string returnUrl, [FromQuery(Name = "session_language")] string sessionLanguageInQuery)
        {
            var winIdentity = HttpContext.User.Identity as System.Security.Principal.WindowsIdentity;
            var sessionLanguage = DetermineSessionLanguage(sessionLanguageInQuery);
            // The && chain calls LoginService.Login only for an authenticated WindowsIdentity. For
            // any other identity, success stays false and no login is attempted.
            var success = winIdentity != null && winIdentity.IsAuthenticated && await (LoginService.Login(winIdentity.Name, sessionLanguage));

            // Without a returnUrl the user goes to the search page. LocalRedirect accepts only
            // local URLs and rejects others when the result executes. A failed login is answered
            // through Forbid by the authentication handler.
            return (success) ? LocalRedirect(returnUrl ?? "/message_types/search") : (ActionResult)Forbid();
        }

        /// <summary>
        /// An explicit query value always wins, even when it is not a supported language. Otherwise
        /// the request culture decides: "de" becomes German, and anything else, or no culture at all,
        /// becomes English.
        /// </summary>
        private string DetermineSessionLanguage(string sessionLanguageInQuery)
        {
            if (!string.IsNullOrWhiteSpace(sessionLanguageInQuery)) 
            { 
                return sessionLanguageInQuery; 
            }
            else
            {
                // Every ?. in the chain short-circuits, so a missing culture feature or culture
                // leaves language null, and the English branch below is taken. Example: culture
                // "de-CH" gives "de" and then German; "fr-FR" gives "fr" and then English.
                var language = Request.HttpContext.Features.Get<IRequestCultureFeature>()?.RequestCulture?.Culture?.TwoLetterISOLanguageName.ToLower();
                return (language == "de") ? SupportedUILanguages.German.ToString() : SupportedUILanguages.English.ToString();
            }
        }

        [HttpGet("set_session_params")]
        [Microsoft.AspNetCore.Authorization.Authorize]
        public async Task<ActionResult> SetSessionParams([FromQuery(Name = "session_language")] string sessionLanguage)
        {
            // Only a MsgFinderException from the preferences service is turned into a 400 with no
            // body; any other exception propagates.
            try
            {
                await UserPreferencesService.SetUserUILanguage(UserContextService.UserName, sessionLanguage, false, true);
                return this.Ok();
            }
            catch (MsgFinderException)
            {
                return BadRequest();
            }
        }

        [HttpGet("info")]
        public BackendInfoDto GetBackendInfo()
        {
            // IsOnline is false only when the hosting environment is named "Offline"; every other
            // environment name counts as online.
            return new BackendInfoDto
                   {
                       Version = VersionRetriever.GetApplicationVersion(),
                       DatabaseVersion = VersionRetriever.GetDatabaseVersion(),
                       IsOnline = !HostingEnvironment.IsEnvironment("Offline")
                   };
        }

        [HttpGet("help")]
        public async Task<HelpResourcesDto> GetHelpResources()
        {
            // Starts with the mapped copy of the configured help resources. The manual URL is then
            // overridden by the user's language; for any language other than English or German, the mapped
            // value is kept.
            var slDto = Mapper.Map<HelpResourcesDto>(HelpResources);
            // This language comes from the current user's stored preferences, not from the request
            // culture that DetermineSessionLanguage uses.
            var userUILanguage = await (UserPreferencesService.GetUserUILanguage(UserContextService.UserName));
            if (userUILanguage == SupportedUILanguages.English.ToString())
            {
                slDto.UserManualUrl = HelpResources.UserManualUrlEnglish;
            }
            else if (userUILanguage == SupportedUILanguages.German.ToString())
            {
                slDto.UserManualUrl = HelpResources.UserManualUrlGerman;
            }

            return slDto;
        }
    }
}
