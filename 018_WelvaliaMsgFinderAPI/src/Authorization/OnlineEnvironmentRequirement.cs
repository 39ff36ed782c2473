/*
 * Marker authorization requirement with no data; its handler decides whether it is met.
 */
using Microsoft.AspNetCore.Authorization;

namespace Welvalia.MsgFinder.API.Authorization
{
    public class OnlineEnvironmentRequirement : IAuthorizationRequirement { }
}
