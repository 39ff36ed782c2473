/*
 * Reads the signed-in user's name and permissions from the claims of the current HTTP request, and
 * derives the highest permitted tip type level from those permissions. Each property reads the
 * claims again on every access. A missing HTTP context or claim gives null or an empty array
 * rather than an error. In the hosting environment named Offline, the permissions are cut down to
 * a fixed subset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Services.UserContext;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public class UserContextService : IUserContextService, IUserNameProvider
    {
        public static readonly string MsgFinderAuthenticationType = "Welvalia.MsgFinder";
        /// <summary>
        /// Cookie name built from the authentication type, giving
        /// "Welvalia.MsgFinder.PreferredLanguage".
        /// </summary>
        public static readonly string PreferredLanguageCookie = $"{MsgFinderAuthenticationType}.PreferredLanguage";
        public IHttpContextAccessor HttpContextAccessor { get; }
        public IHostingEnvironment HostingEnvironment { get; }
        /// <summary>
        /// The only permissions kept in the Offline environment; anything else the claim grants is
        /// dropped there.
        /// </summary>
        private readonly Permission[] OfflinePermissions = { Permission.SearchMessages, Permission.ViewTips, Permission.SearchTips, Permission.ViewTipTypesLevel1, Permission.ViewTipTypesLevel2, Permission.ViewTipTypesLevel3 };
        public UserContextService(IHttpContextAccessor httpContextAccessor, IHostingEnvironment hostingEnvironment)
        {
            HttpContextAccessor = httpContextAccessor;
            HostingEnvironment = hostingEnvironment;
        }

        public string UserName
        {
            get
            {
                var httpContextUser = GetHttpContextUser();
                // SingleOrDefault throws if the principal carries more than one name claim.
                return httpContextUser?.Claims.SingleOrDefault(a => a.Type == MsgFinderClaimTypes.Name)?.Value;
            }
        }

        public Permission[] Permissions
        {
            get
            {
                var httpContextUser = GetHttpContextUser();
                var loginPermissionsClaim = httpContextUser?.Claims.SingleOrDefault(a => a.Type == MsgFinderClaimTypes.Permissions);
                if (loginPermissionsClaim == null) return new Permission[0];

                // Example: "SearchMessages,,ViewTips" gives [SearchMessages, ViewTips] once the
                // empty part is removed; parsing runs at ToArray, and Enum.Parse throws on a name
                // that is not a Permission.
                IEnumerable<Permission> permissions = loginPermissionsClaim.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(permission => (Permission)Enum.Parse(typeof(Permission), permission));
                // Intersect also removes duplicate permissions from the result.
                if (HostingEnvironment.IsEnvironment("Offline"))
                    permissions = permissions.Intersect(OfflinePermissions);
                return permissions.ToArray();
            }
        }

        /// <summary>
        /// Takes the highest level granted: ViewTipTypesLevel3 3, ViewTipTypesLevel2 2, ViewTipTypesLevel1 1, none
        /// null. A user with ViewTipTypesLevel1 and ViewTipTypesLevel3 gets 3.
        /// </summary>
        public int? PermittedTipTypeLevel
        {
            get
            {
                // Read once into a local, since each access of Permissions parses the claim again.
                var permissions = Permissions;
                if (permissions.Contains(Permission.ViewTipTypesLevel3)) return 3;
                if (permissions.Contains(Permission.ViewTipTypesLevel2)) return 2;
                if (permissions.Contains(Permission.ViewTipTypesLevel1)) return 1;
                return null;
            }
        }

        private ClaimsPrincipal GetHttpContextUser()
        {
            return HttpContextAccessor.HttpContext?.User;
        }
    }
}
