/*
 * Contract for an asynchronous search that takes search parameters and a preferred language and
 * returns a typed result set.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public interface ISearchService<TSearchResultDto>
    {
        Task<SearchResultSet<TSearchResultDto>> Search(SearchParametersDto searchParameters, string preferredLanguage);
    }
}
