/*
 * Lists, creates, updates and deletes message subgroups. Listing is open to any authenticated
 * caller, while creating, updating and deleting also require the Administrate policy. Master
 * subgroup codes follow the same 0x0–0xF range rule as master group codes. Their uniqueness,
 * however, counts only within one message group, so subgroups of different groups may share a
 * code. AutoMapper converts between SubgroupDto and TMessageSubgroup.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [Authorize]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class MessageSubgroupsController : Controller
    {
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }

        public MessageSubgroupsController(ILiMsgContext context, IMapper mapper)
        {
            Context = context;
            Mapper = mapper;
        }

        [HttpGet("")]
        public async Task<SubgroupDto[]> GetAll()
        {
            // The subgroups are read without tracking because they are only mapped, and they are
            // sorted by name across all groups.
            var subgroups = await Context.MessageSubgroups.AsNoTracking().OrderBy(subgroup => subgroup.Name).ToListAsync();
            return subgroups.Select(Mapper.Map<SubgroupDto>).ToArray();
        }

        [HttpPost("")]
        [Authorize(Policy = "Administrate")]
        [Produces(typeof(SubgroupDto))]
        public async Task<IActionResult> Create([FromBody] SubgroupDto subgroupDto)
        {
            // A null code skips validation, so subgroups without a master subgroup code are never
            // rejected for it.
            if (subgroupDto.MasterSubGroupCode != null)
            {
                if (!IsValidMasterSubgroupCode(subgroupDto.MasterSubGroupCode))
                {
                    return BadRequest("Master subgroup code must be in the range 0x0 to 0xF.");
                }

                // Uniqueness is checked only inside the DTO's message group. Example: if group 1
                // has a subgroup with code 0x2, a new subgroup with 0x2 in group 2 passes, while
                // one in group 1 gets a 409.
                if (IsMasterSubgroupCodeAlreadyUsed(subgroupDto.MasterSubGroupCode, subgroupDto.MessageGroupId))
                {
                    // Reading .Value is guarded by the null check above; :X prints the code in
                    // hexadecimal.
                    return Conflict($"Master subgroup code {subgroupDto.MasterSubGroupCode.Value:X} is already in use");
                }
            }

            TMessageSubgroup subgroup = Mapper.Map<TMessageSubgroup>(subgroupDto);

            Context.MessageSubgroups.Add(subgroup);

            await Context.SaveChangesAsync(CancellationToken.None);

            // Looks the saved subgroup up by the id assigned when it was saved.
            TMessageSubgroup savedSubgroup = Context.MessageSubgroups.FirstOrDefault(_ => _.Id == subgroup.Id);

            return Ok(Mapper.Map<SubgroupDto>(savedSubgroup));
        }

        [HttpPut("{id}")]
        [Authorize(Policy = "Administrate")]
        public async Task<ActionResult> Update(int id, [FromBody] SubgroupDto subgroupDto)
        {
            // A tracked load lets the Mapper.Map call below write the DTO values straight into
            // this entity before saving.
            var dbSubgroup = await Context.MessageSubgroups.SingleOrDefaultAsync(_ => _.Id == id);
            if (dbSubgroup == null)
            {
                return NotFound();
            }
            if (subgroupDto.MasterSubGroupCode != null)
            {
                if (!IsValidMasterSubgroupCode(subgroupDto.MasterSubGroupCode))
                {
                    return BadRequest("Master subgroup code must be in the range 0x0 to 0xF.");
                }

                // Checks uniqueness in subgroupDto.MessageGroupId, the group the mapping below
                // assigns the subgroup to.
                if (IsMasterSubgroupCodeAlreadyUsed(subgroupDto.MasterSubGroupCode, subgroupDto.MessageGroupId, existingSubgroupId: id))
                {
                    return Conflict($"Master subgroup code {subgroupDto.MasterSubGroupCode.Value:X} is already in use");
                }
            }
            Mapper.Map(subgroupDto, dbSubgroup);
            await Context.SaveChangesAsync(CancellationToken.None);
            return Ok();
        }

        /// <summary>
        /// A subgroup counts as a clash only when its code and its MessageGroupId both match. When
        /// existingSubgroupId is given, that subgroup itself is left out, so an update that keeps
        /// its own code passes.
        /// </summary>
        private bool IsMasterSubgroupCodeAlreadyUsed(byte? masterSubgroupCode, int groupId, int? existingSubgroupId = null)
        {
            return Context.MessageSubgroups.Any(subgroup => subgroup.MasterSubGroupCode == masterSubgroupCode && (existingSubgroupId == null || subgroup.Id != existingSubgroupId) && subgroup.MessageGroupId == groupId);
        }

        private static bool IsValidMasterSubgroupCode(byte? masterSubgroupCode)
        {
            if (masterSubgroupCode == null)
            {
                return true;
            }

            // A byte cannot be negative, so only the upper bound 0xF (15) can fail.
            return 0 <= masterSubgroupCode && masterSubgroupCode <= 0xF;
        }

        [HttpDelete("{id}")]
        [Authorize(Policy = "Administrate")]
        public async Task<ActionResult> Delete(int id)
        {
            // When no subgroup has this id, the response is 404 and nothing is saved.
            var subgroup = await Context.MessageSubgroups.SingleOrDefaultAsync(_ => _.Id == id);
            if (subgroup != null)
            {
                Context.MessageSubgroups.Remove(subgroup);
                await Context.SaveChangesAsync(CancellationToken.None);
                return Ok();
            }
            return NotFound();
        }
    }
}
