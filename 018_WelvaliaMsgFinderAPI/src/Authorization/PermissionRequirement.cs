/*
 * Authorization requirement carrying the permissions a policy demands and whether all of them or
 * just one must be held. The constructor without a matching behaviour defaults to requiring all.
 */
using Welvalia.MsgFinder.Common.Constants;
using Microsoft.AspNetCore.Authorization;

namespace Welvalia.MsgFinder.API.Authorization
{
    public class PermissionRequirement : IAuthorizationRequirement
    {
        public Permission[] Permissions { get; }
        public MatchingBehaviour MatchingBehaviour { get; }

        public PermissionRequirement(params Permission[] permissions)
        {
            MatchingBehaviour = MatchingBehaviour.All;
            Permissions = permissions;
        }
        public PermissionRequirement(MatchingBehaviour matchingBehaviour, params Permission[] permissions)
        {
            MatchingBehaviour = matchingBehaviour;
            Permissions = permissions;
        }
    }
}
