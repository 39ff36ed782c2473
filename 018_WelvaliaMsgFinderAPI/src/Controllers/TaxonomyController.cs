/*
 * Exposes one administrator-only endpoint that checks the shape of a taxonomy reassignment request
 * and passes it to the injected reassigner.
 */
using Welvalia.MsgFinder.API.Services.BaseData;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class TaxonomyController : Controller
    {
        public ITaxonomyReassigner TaxonomyReassigner { get; }

        public TaxonomyController(ITaxonomyReassigner taxonomyReassigner)
        {
            TaxonomyReassigner = taxonomyReassigner;
        }

        [HttpPost("reassign")]
        [ValidateModelState]
        [Authorize(Policy = "Administrate")]
        public async Task<ActionResult> Reassign([FromBody] TaxonomyReassignmentDto reassignmentDto)
        {
            // Exclusive-or demands exactly one of LIUID or component on each side: a current LIUID
            // of 5 with no component passes, while both set or neither set returns 400.
            if (!(reassignmentDto.CurrentLiuidId.HasValue ^ reassignmentDto.CurrentComponentId.HasValue) 
                || !(reassignmentDto.NewLiuidId.HasValue ^ reassignmentDto.NewComponentId.HasValue))
            {
                return BadRequest();
            }

            // Reassignment runs only after both checks pass, and 200 with no body follows once it
            // completes.
            await TaxonomyReassigner.Reassign(reassignmentDto);
            return Ok();
        }
    }
}
