/*
 * Serves create, read, update and delete endpoints for roles, all restricted by the Administrate
 * policy on the class. Each action reads or writes roles through the injected context and converts
 * between role entities and RoleDto with the mapper. Create and Update rebuild a role's
 * permissions from the Permission entities loaded in the same request, matching each requested id,
 * before saving.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Authorize(Policy = "Administrate")]
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class RolesController : Controller
    {
        private readonly ILiMsgContext _liMsgContext;
        private readonly IMapper _mapper;

        public RolesController(ILiMsgContext liMsgContext, IMapper mapper)
        {
            _liMsgContext = liMsgContext;
            _mapper = mapper;
        }

        [HttpGet]
        [ProducesResponseType(typeof(RoleDto[]), 200)]
        public async Task<ActionResult> GetAllRoles()
        {
            var roles = await _liMsgContext.Roles.ToListAsync();
            // An empty table answers 204 with no body rather than 200 with an empty array.
            if (!roles.Any())
            {
                return NoContent();
            }

            return Ok(_mapper.Map<RoleDto[]>(roles));
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(RoleDto), 200)]
        public async Task<ActionResult> Get(int id)
        {
            var role = await _liMsgContext.Roles.SingleOrDefaultAsync(_ => _.Id == id);

            if (role == null)
            {
                return NotFound();
            }

            return Ok(_mapper.Map<RoleDto>(role));
        }

        [HttpPost]
        [ProducesResponseType(typeof(RoleDto), 200)]
        public async Task<ActionResult> Create([FromBody]RoleDto roleDto)
        {
            // Name and Description must both be non-empty; the null-conditional makes a missing
            // body fail here with 400 instead of throwing.
            if (string.IsNullOrEmpty(roleDto?.Name) || string.IsNullOrEmpty(roleDto.Description))
                return BadRequest();

            // Names must be unique: an existing role with the same name gives 409 before anything
            // is added.
            var exists = await _liMsgContext.Roles.SingleOrDefaultAsync(_ => _.Name == roleDto.Name);
            if (exists != null)
                return StatusCode(409, "Role with this name already exists.");

            var role = _mapper.Map<TRole>(roleDto);
            _liMsgContext.Roles.Add(role);

            var permissions = await _liMsgContext.Permissions.ToListAsync();
            // Each requested id is matched against the Permission entities just loaded, so the
            // role links to entities the context already tracks.
            role.Permissions = roleDto.Permissions.Select(permissionId => permissions.SingleOrDefault(a => a.Id == permissionId)).ToList();

            await _liMsgContext.SaveChangesAsync(new System.Threading.CancellationToken());

            return Ok(_mapper.Map<RoleDto>(role));
        }

        [HttpPut("{id}")]
        [ProducesResponseType(typeof(RoleDto), 200)]
        public async Task<ActionResult> Update(int id, [FromBody]RoleDto roleDto)
        {
            if (string.IsNullOrEmpty(roleDto?.Name) || string.IsNullOrEmpty(roleDto.Description))
                return BadRequest();

            var permissions = await _liMsgContext.Permissions.ToListAsync();
            // Every requested permission id must exist; a single unknown id rejects the whole
            // update with 400, checked before the role is looked up.
            if (roleDto.Permissions.Any(permissionId => !permissions.Select(a => a.Id).Contains(permissionId)))
                return BadRequest();

            // Permissions are loaded with the role so the context knows the current links when the
            // collection is replaced below.
            var role = await _liMsgContext.Roles.Where(_ => _.Id == id).Include(_ => _.Permissions).SingleOrDefaultAsync();

            if (role == null)
            {
                return NotFound();
            }

            _mapper.Map(roleDto, role);
            // Assigned after the mapper copies the DTO onto the tracked role, so the final
            // collection is always the one built from tracked Permission entities.
            role.Permissions = roleDto.Permissions.Select(permissionId => permissions.SingleOrDefault(a => a.Id == permissionId)).ToList();

            await _liMsgContext.SaveChangesAsync(new System.Threading.CancellationToken());

            return Ok(_mapper.Map<RoleDto>(role));
        }

        [HttpDelete("{id}")]
        public async Task<ActionResult> Delete(int id)
        {
            // Permissions and Users are loaded so the context tracks the role's relationships when
            // it is removed.
            var role = await _liMsgContext.Roles
                .Include(_ => _.Permissions)
                .Include(_ => _.Users)
                .Where(_ => _.Id == id).SingleOrDefaultAsync();

            if (role == null)
            {
                return NotFound();
            }

            _liMsgContext.Roles.Remove(role);

            await _liMsgContext.SaveChangesAsync(new System.Threading.CancellationToken());

            return Ok();
        }
    }
}
