/*
 * Manages user accounts for callers who pass the Administrate policy, which applies to every
 * action in the class. Search delegates paging to IUserSearcher. Get, Create, Update and Delete
 * work directly on TUser entities in ILiMsgContext and return UserDto shapes through AutoMapper.
 * Update maps the scalar fields first, then rebuilds the role and permission collections from
 * entities already tracked by the context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using AutoMapper;

using Welvalia.MsgFinder.API.Services.Search;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Controllers
{
    [Authorize(Policy = nameof(Common.Constants.Permission.Administrate))]
    [Route("api/[controller]")]
    [ResponseCache(CacheProfileName = "NoCaching")]
    public class UserController : Controller
    {
        public ILiMsgContext LiMsgContext { get; }

        public IUserSearcher UserSearcher { get; }

        public IMapper Mapper { get; }

        public UserController(ILiMsgContext liMsgContext, IUserSearcher userSearcher, IMapper mapper)
        {
            LiMsgContext = liMsgContext;
            UserSearcher = userSearcher;
            Mapper = mapper;
        }

        [HttpGet("search")]
        [ProducesResponseType(typeof(SearchResultSet<UserSearchResultDto>), 200)]
        public async Task<ActionResult> Search([FromQuery]string adName, [FromQuery]int offset, [FromQuery]int limit)
        {
            // Query values are passed through unchanged; a missing offset or limit binds to 0 and
            // a missing adName to null.
            SearchResultSet<UserSearchResultDto> searchResult = await UserSearcher.SearchAsync(adName, offset, limit);

            return Ok(searchResult);
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(UserDto), 200)]
        public async Task<ActionResult> Get(int id)
        {
            // Roles and permissions are included so the mapped UserDto carries both collections.
            TUser user = await LiMsgContext.Users
                .Include(_ => _.Permissions)
                .Include(_ => _.Roles)
                .SingleOrDefaultAsync(_ => _.Id == id);

            if (user == null) return NotFound();

            return Ok(Mapper.Map<TUser, UserDto>(user));
        }

        [HttpPost]
        [ProducesResponseType(typeof(UserDto), 200)]
        public async Task<ActionResult> Create([FromBody]UserDto userDto)
        {
            // The null-conditional check turns both a missing body and an empty AdName into 400.
            if (string.IsNullOrEmpty(userDto?.AdName))
            {
                return BadRequest();
            }

            // AdName must be unique; an existing match makes the action return 409 Conflict before
            // anything is added.
            bool userExists = await LiMsgContext.Users.AnyAsync(_ => _.AdName == userDto.AdName);

            if (userExists)
            {
                return StatusCode((int)HttpStatusCode.Conflict, "User with this AdName already exists.");
            }

            TUser user = Mapper.Map<TUser>(userDto);
            LiMsgContext.Users.Add(user);
            await LiMsgContext.SaveChangesAsync();

            return Ok(Mapper.Map<UserDto>(user));
        }

        [HttpPut("{id}")]
        [ProducesResponseType(typeof(UserDto), 200)]
        public async Task<ActionResult> Update(int id, [FromBody] UserDto userDto)
        {
            if (userDto == null)
            {
                return BadRequest();
            }

            // All permissions and roles are loaded once, so the id lookups below run in memory
            // with no query per id.
            List<TPermission> permissions = await LiMsgContext.Permissions.ToListAsync();
            List<TRole> roles = await LiMsgContext.Roles.ToListAsync();

            // Any permission id not present in the database rejects the whole request with 400
            // before the user is loaded.
            if (userDto.Permissions.Any(permissionId => !permissions.Select(a => a.Id).Contains(permissionId)))
            {
                return BadRequest();
            }

            TUser user = await LiMsgContext.Users
                .Include(_ => _.Roles)
                .Include(_ => _.Permissions)
                .SingleOrDefaultAsync(_ => _.Id == id);

            if (user == null) return NotFound();

            Mapper.Map(userDto, user);

            // Must call this after the automapper otherwise automapper will set the collections
            user.Roles = userDto.Roles.Select(roleId => roles.SingleOrDefault(a => a.Id == roleId)).ToList();
            // The permission ids were checked above, so each lookup finds an entity. An id listed
            // twice adds the same entity twice.
            user.Permissions = userDto.Permissions.Select(permissionId => permissions.SingleOrDefault(a => a.Id == permissionId)).ToList();

            await LiMsgContext.SaveChangesAsync();

            // The response reflects the rebuilt collections, not the raw ids sent by the client.
            return Ok(Mapper.Map<UserDto>(user));
        }

        [HttpDelete("{id}")]
        public async Task<ActionResult> Delete(int id)
        {
            // The user's permission and role collections are loaded, so the context tracks those
            // links when the user is removed.
            TUser user = await LiMsgContext.Users
                .Include(_ => _.Permissions)
                .Include(_ => _.Roles)
                .Where(_ => _.Id == id)
                .SingleOrDefaultAsync();

            if (user == null) return NotFound();

            LiMsgContext.Users.Remove(user);
            await LiMsgContext.SaveChangesAsync();

            return Ok();
        }
    }
}
