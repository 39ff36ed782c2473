/*
 * Meets a permission requirement by reading the user's single permissions claim, a comma-separated
 * list of Permission names, and checking it against the required permissions under the All or Any
 * rule.
 */
using System.Linq;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Constants;
using Microsoft.AspNetCore.Authorization;

namespace Welvalia.MsgFinder.API.Authorization
{
    public class PermissionRequirementHandler : AuthorizationHandler<PermissionRequirement>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PermissionRequirement requirement)
        {
            // A user without a permissions claim leaves the requirement unmet, with no error.
            if(!context.User.HasClaim(claim => claim.Type == MsgFinderClaimTypes.Permissions))
            {
                return Task.FromResult(0);
            }

            try
            {
                // Single throws if the user has several permissions claims, and the lazy Select
                // parses names only when Contains enumerates them; either failure lands in the
                // catch and leaves the requirement unmet.
                var permissions = context.User.Claims.Single(claim => claim.Type == MsgFinderClaimTypes.Permissions)
                .Value.Split(',').Select(permissionString => (Permission)Permission.Parse(typeof(Permission), permissionString));

                // With two required permissions, All needs both in the claim and Any needs one; an
                // empty required list meets All, as All over nothing is true, and never meets Any.
                if(requirement.MatchingBehaviour == MatchingBehaviour.All
                    && requirement.Permissions.All(requiredPermission => permissions.Contains(requiredPermission)))
                {
                    context.Succeed(requirement);
                }
                if(requirement.MatchingBehaviour == MatchingBehaviour.Any
                    && requirement.Permissions.Any(requiredPermission => permissions.Contains(requiredPermission)))
                {
                    context.Succeed(requirement);
                }

            }
            catch { }

            return Task.FromResult(0);
        }
    }
}
