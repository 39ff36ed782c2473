using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DataObjects;

namespace Welvalia.MsgFinder.API.Services.Search
{
    /// <summary>
    /// Interface to encapsulate searching of different entities (like tips, groups etc.). 
    /// </summary>
    /// <typeparam name="TSearchResultDto">DTO to map the search results to.</typeparam>
    public interface ISearcher<TSearchResultDto>
    {
        /// <summary>
        /// Searches the data source and maps the result to the provided DTO.
        /// </summary>
        /// <param name="searchQuery">The search query.</param>
        /// <param name="sessionLanguage">The language to search in (needed for internal database joins).</param>
        /// <param name="conditions">The search conditions.</param>
        /// <returns>The mapped result.</returns>
        Task<SearchResultSet<TSearchResultDto>> Search(SearchQuery searchQuery, string sessionLanguage, SearchCondition[] conditions = null);
    }
}
