/*
 * Contract for an asynchronous user search by name, paged by a required offset and limit.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public interface IUserSearcher
    {
        Task<SearchResultSet<UserSearchResultDto>> SearchAsync(string name, int offset, int limit);
    }
}
