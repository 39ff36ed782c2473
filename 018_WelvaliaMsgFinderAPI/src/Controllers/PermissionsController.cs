/*
 * Returns every stored permission, mapped to DTOs, to any authenticated caller. The response uses
 * the "ChangesRarely" cache profile, unlike the tips controller, which opts out of caching.
 */
using AutoMapper;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Authorize]
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "ChangesRarely")]
    public class PermissionsController : Controller
    {
        public ILiMsgContext LiMsgContext { get; }
        public IMapper Mapper { get; }

        public PermissionsController(ILiMsgContext liMsgContext, IMapper mapper)
        {
            LiMsgContext = liMsgContext;
            Mapper = mapper;
        }

        [HttpGet]
        [ProducesResponseType(typeof(PermissionDto[]), 200)]
        public async Task<ActionResult> Get()
        {
            // All rows are loaded with no filter and then mapped as a whole list.
            var permissions = await LiMsgContext.Permissions.ToListAsync();
            return Ok(Mapper.Map<IEnumerable<TPermission>, IEnumerable<PermissionDto>>(permissions));
        }
    }
}
