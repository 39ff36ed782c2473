/*
 * Runs a fuzzy search in two steps. The query builder turns the parameters into SQL for the first
 * page, and the searcher executes it with the user's UI language. The generic parameters let each
 * registration choose the builder type and the result DTO type. The searcher's result set is
 * returned as is.
 */
using System.Data.SqlClient;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Model.Entities;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class FuzzySearchService<TQueryBuilder, TSearchResultDto> : IFuzzySearchService<TSearchResultDto> 
        where TQueryBuilder : IFuzzyTipQueryBuilder
    {
        public ISearcher<TSearchResultDto> Searcher { get; set; }
        public IUserPreferencesService UserPreferencesLanguageService { get; }
        public TQueryBuilder QueryBuilder { get; set; }

        public FuzzySearchService(TQueryBuilder queryBuilder, ISearcher<TSearchResultDto> searcher, IUserPreferencesService userPreferencesLanguageService)
        {
            QueryBuilder = queryBuilder;
            Searcher = searcher;
            UserPreferencesLanguageService = userPreferencesLanguageService;
        }

        public async Task<SearchResultSet<TSearchResultDto>> Search(FuzzySearchParametersDto searchParameters, string userAdName)
        {
            // Paging is fixed at offset 0 and limit 25, so only the first 25 rows come back, while
            // the query's total count still covers every match.
            var searchQuery = QueryBuilder.BuildSearchQuery(searchParameters, 0, 25);
            // The user's language is looked up first and then passed with the query; no parsed
            // conditions are passed.
            var results = await Searcher.Search(searchQuery, await UserPreferencesLanguageService.GetUserUILanguage(userAdName), null);
            return results;
        }
    }
}
