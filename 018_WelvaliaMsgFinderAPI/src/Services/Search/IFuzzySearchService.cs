/*
 * Contract for an asynchronous fuzzy search that takes parameters and a user AD name and returns a
 * typed result set.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public interface IFuzzySearchService<TSearchResultDto>
    {
        Task<SearchResultSet<TSearchResultDto>> Search(FuzzySearchParametersDto searchParameters, string userAdName);
    }
}
