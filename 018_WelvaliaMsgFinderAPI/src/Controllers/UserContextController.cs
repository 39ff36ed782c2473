/*
 * Reports the signed-in user's name and permission list, read from IUserContextService. Any
 * authenticated caller can use it, with no specific permission policy.
 */
using System.Linq;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.API.Services.UserContext;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [Authorize]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class UserContextController : Controller
    {
        public IUserContextService UserContextService { get; }

        public ILoginService LoginService { get; }

        public UserContextController(IUserContextService userContextService, ILoginService loginService)
        {
            UserContextService = userContextService;
            LoginService = loginService;
        }

        [HttpGet("current")]
        [Authorize]
        [ProducesResponseType(typeof(UserContextDto), 200)]
        public ActionResult GetCurrentUserContext()
        {
            // Each permission is turned into text with ToString, so the client receives a string
            // array in place of the service's permission values.
            var userContext = new UserContextDto
            {
                Name = UserContextService.UserName,
                Permissions = UserContextService.Permissions.Select(a => a.ToString()).ToArray()
            };

            return Ok(userContext);
        }
    }
}
