/*
 * Signs users in with an authentication cookie, either through a legacy path that checks a token
 * over the supplied permission list or through a plain directory-name path. Both paths load or
 * create the user, merge direct and role permissions into one comma-joined claim, and sign in
 * under the cookie scheme. They then store the session language as the user's UI preference and
 * send an XSRF cookie. The name and permission claims written here are what UserContextService
 * reads back on later requests.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Language;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using System.Security.Claims;
using System.Data.Entity;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Services.Authentication;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public class LoginService : ILoginService
    {
        public IUserContextService UserContextService { get; }
        public ILiMsgContext LiMsgContext { get; }
        public ILegacyAuthenticationService LegacyAuthenticationService { get; }
        public IHttpContextAccessor HttpContextAccessor { get; }
        public ILegacyUserCreator LegacyUserCreator { get; }
        public IUserPreferencesService UserPreferencesService { get; }

        public LoginService(IUserContextService userContextService, ILiMsgContext liMsgContext, ILegacyAuthenticationService legacyAuthenticationService, IHttpContextAccessor httpContextAccessor, ILegacyUserCreator legacyUserCreator, IUserPreferencesService userPreferencesService)
        {
            UserContextService = userContextService;
            LiMsgContext = liMsgContext;
            LegacyAuthenticationService = legacyAuthenticationService;
            HttpContextAccessor = httpContextAccessor;
            LegacyUserCreator = legacyUserCreator;
            UserPreferencesService = userPreferencesService;
        }

        public TUser GetLoggedInUser()
        {
            var currentUserName = UserContextService.UserName;
            // Without a name claim no query runs and null is returned; a name with no matching
            // user row also yields null.
            if (string.IsNullOrEmpty(currentUserName)) return null;
            return LiMsgContext.Users.SingleOrDefault(_ => _.AdName == currentUserName);
        }

        public async Task<bool> LegacyLogin(string userName, string firstName, string lastName, string shortName, string email, string securedEntities, string sessionLanguage, string authenticityToken)
        {
            // A failed check also signs out any existing cookie session, so an earlier login
            // cannot stay active after a rejected legacy login.
            if (!LegacyAuthenticationService.IsValid(userName, securedEntities, authenticityToken))
            {
                await HttpContextAccessor.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
                return false;
            }

            // The user returned here is already saved with its synced permissions, so the claim
            // built next reflects the login's permission list.
            var user = await LegacyUserCreator.CreateOrUpdateUser(userName, firstName, lastName, shortName, email, LegacyAuthenticationService.MapSecuredEntitiesToPermissions(securedEntities));

            await SignInClaimsBased(userName, GetEffectiveUserPermissions(user));

            // With both flags true, an invalid session language falls back to the default, and the
            // stored preference is always overwritten.
            await UserPreferencesService.SetUserUILanguage(user.AdName, sessionLanguage, true, true);

            SetXsrfCookie();

            return true;
        }

        private static string[] GetEffectiveUserPermissions(TUser user)
        {
            // Example: direct codes {A, B} and roles granting {B, C} give A, B, C; Distinct
            // removes the shared B.
            var userPermissions = user.Permissions.Select(a => a.Code);
            var roleGroupPermissions = user.Roles.SelectMany(a => a.Permissions).Select(a => a.Code);
            return userPermissions.Concat(roleGroupPermissions).Distinct().ToArray();
        }

        public async Task<bool> Login(string adName, string sessionLanguage)
        {
            var user = await LiMsgContext.Users.Include(_ => _.Permissions).Include(_ => _.Roles).Include(_ => _.Roles.Select(__ => __.Permissions)).SingleOrDefaultAsync(_ => _.AdName == adName);
            if (user == null)
            {
                // A user seen for the first time is saved with only its name and ModifiedBy set.
                user = new TUser { AdName = adName, ModifiedBy = "Windows Authentication" };
                LiMsgContext.Users.Add(user);
                await LiMsgContext.SaveChangesAsync();
            }
            
            await SignInClaimsBased(adName, GetEffectiveUserPermissions(user));

            // With overwrite off, the session language is stored only when no valid language is
            // stored yet, so a preference the user saved earlier is kept.
            await UserPreferencesService.SetUserUILanguage(user.AdName, sessionLanguage, true, false);

            SetXsrfCookie();

            return true;
        }

        private void SetXsrfCookie()
        {
            // Send a "cross-site request forgery" (CSRF / XSRF) token to the client AngularJS
            // which is expected to put this value in an HTTP header telling our controllers whether
            // the user on the client really did mean to make that POST request.
            // See https://docs.microsoft.com/en-us/aspnet/core/security/csrf for details.
            HttpContextAccessor.HttpContext.Response.Cookies.Append(
                "XSRF-TOKEN",
                Guid.NewGuid().ToString()
                );
        }

        /// <summary>
        /// The permissions are joined with commas, and UserContextService splits on commas and
        /// parses each part as a Permission enum name, so a code that is no enum name makes that
        /// parse fail.
        /// </summary>
        private async Task SignInClaimsBased(string user, string[] permissions)
        {
            var claims = new[]
            {
                    new Claim(MsgFinderClaimTypes.Name, user),
                    new Claim(MsgFinderClaimTypes.Permissions, string.Join(",", permissions))
                };

            // The authentication type is the constant that UserContextService exposes, so both
            // classes name the identity the same way.
            var identity = new ClaimsIdentity(claims, global::Welvalia.MsgFinder.API.Services.UserContext.UserContextService.MsgFinderAuthenticationType);
            await HttpContextAccessor.HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity));
        }
    }
}
