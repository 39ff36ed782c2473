/*
 * Lists, creates, updates and deletes message groups through the ILiMsgContext Entity Framework
 * context, and only callers meeting the Administrate policy may use it. Create and Update share
 * the same checks on the optional master group code. A non-null code must lie in 0x0–0xF and must
 * not belong to another group. Update leaves the group being edited out of that uniqueness check.
 * AutoMapper converts between GroupDto and TMessageGroup in both directions.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Welvalia.MsgFinder.API.Services.BaseData;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Route("api/[controller]")]
    [Authorize(Policy = "Administrate")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class MessageGroupsController : Controller
    {
        public ILiMsgContext Context { get; }
        public IMapper Mapper { get; }
        public IBaseDataProvider BaseDataProvider { get; }

        public MessageGroupsController(ILiMsgContext context, IMapper mapper, IBaseDataProvider baseDataProvider)
        {
            Context = context;
            Mapper = mapper;
            BaseDataProvider = baseDataProvider;
        }

        [HttpGet("")]
        public async Task<GroupDto[]> GetAll()
        {
            // AsNoTracking fits here because the entities are only mapped to DTOs and never
            // changed; the list is sorted by name.
            var groups = await Context.MessageGroups.AsNoTracking().OrderBy(group => group.Name).ToListAsync();
            return groups.Select(Mapper.Map<GroupDto>).ToArray();
        }

        [HttpPost("")]
        [Produces(typeof(GroupDto))]
        public async Task<IActionResult> Create([FromBody] GroupDto groupDto)
        {
            // A null code skips both checks, so any number of groups may have no master group
            // code.
            if (groupDto.MasterGroupCode != null)
            {
                if (!IsValidMasterGroupCode(groupDto.MasterGroupCode))
                {
                    // The :X format prints the code in hexadecimal. For example, 26 appears as
                    // "1A".
                    return BadRequest($"The master group code {groupDto.MasterGroupCode:X} is out of range.");
                }

                if (IsMasterGroupCodeAlreadyUsed(groupDto.MasterGroupCode))
                {
                    return Conflict($"The master group code {groupDto.MasterGroupCode:X} is already in use.");
                }
            }

            TMessageGroup group = Mapper.Map<TMessageGroup>(groupDto);

            Context.MessageGroups.Add(group);

            await Context.SaveChangesAsync(CancellationToken.None);

            // The saved group is read back by its name, not by the id assigned on save.
            TMessageGroup savedGroup = Context.MessageGroups.FirstOrDefault(_ => _.Name == groupDto.Name);

            return Ok(Mapper.Map<GroupDto>(savedGroup));
        }

        private bool IsMasterGroupCodeAlreadyUsed(byte? masterGroupCode, int? existingGroupId = null)
        {
            // With no existingGroupId, every group counts. With an id, that group is left out, so
            // an update that keeps its own code is no conflict. Example: group 5 holds code 0x3;
            // updating group 5 with 0x3 passes, while creating a group with 0x3 gives a 409.
            return Context.MessageGroups.Any(group => group.MasterGroupCode == masterGroupCode && (existingGroupId == null || group.Id != existingGroupId));
        }

        private static bool IsValidMasterGroupCode(byte? masterGroupCode)
        {
            if (masterGroupCode == null)
            {
                return true;
            }

            // A byte is never negative, so only the upper bound can reject a code. 0x0–0xF (0 to
            // 15) pass, and 0x10 (16) and above fail.
            return 0 <= masterGroupCode && masterGroupCode <= 0xF;
        }

        [HttpPut("{id}")]
        public async Task<ActionResult> Update(int id, [FromBody] GroupDto groupDto)
        {
            // The entity is loaded with tracking so that the Mapper.Map call below copies the DTO
            // onto it and SaveChangesAsync writes those changes.
            var dbGroup = await Context.MessageGroups.SingleOrDefaultAsync(_ => _.Id == id);
            if (dbGroup == null)
            {
                return NotFound();
            }
            if (groupDto.MasterGroupCode != null)
            {
                if (!IsValidMasterGroupCode(groupDto.MasterGroupCode))
                {
                    return BadRequest($"The master group code {groupDto.MasterGroupCode:X} is out of range.");
                }

                if (IsMasterGroupCodeAlreadyUsed(groupDto.MasterGroupCode, existingGroupId: id))
                {
                    return Conflict($"The master group code {groupDto.MasterGroupCode:X} is already in use.");
                }
            }
            Mapper.Map(groupDto, dbGroup);
            await Context.SaveChangesAsync(CancellationToken.None);
            return Ok();
        }

        [HttpDelete("{id}")]
        public async Task<ActionResult> Delete(int id)
        {
            // Deleting an id that does not exist returns 404 and leaves the data unchanged.
            var group = await Context.MessageGroups.SingleOrDefaultAsync(_ => _.Id == id);
            if (group != null)
            {
                Context.MessageGroups.Remove(group);
                await Context.SaveChangesAsync(CancellationToken.None);
                return Ok();
            }
            return NotFound();
        }
    }
}
