/*
 * Runs a search in three steps: parse the raw conditions, build the SQL from them with offset and
 * limit, then run it through the searcher. The same parsed conditions go to both the builder and
 * the searcher, so the searcher can apply liuid or component conditions to the results. If the
 * builder throws, the search stops before any query runs.
 */
using Welvalia.MsgFinder.Common.Model.DTOs;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class SearchService<TQueryBuilder, TSearchResultDto> : ISearchService<TSearchResultDto> where TQueryBuilder : IQueryBuilder
    {
        public IConditionParser ConditionParser { get; set; }
        public TQueryBuilder QueryBuilder { get; set; }
        public ISearcher<TSearchResultDto> Searcher { get; set; }

        public SearchService(IConditionParser conditionParser, TQueryBuilder queryBuilder, ISearcher<TSearchResultDto> searcher)
        {
            ConditionParser = conditionParser;
            this.QueryBuilder = queryBuilder;
            this.Searcher = searcher;
        }

        public async Task<SearchResultSet<TSearchResultDto>> Search(SearchParametersDto searchParameters, string preferredLanguage)
        {
            SearchCondition[] conditions = this.ConditionParser.Parse(searchParameters.Conditions);
            SearchQuery searchQuery = this.QueryBuilder.BuildSearchQuery(conditions, searchParameters.Offset, searchParameters.Limit);
            // preferredLanguage becomes the searcher's session language, ranked after any language
            // named in the query and before English.
            SearchResultSet<TSearchResultDto> searchResultSet = await this.Searcher.Search(searchQuery, preferredLanguage, conditions);
            return searchResultSet;
        }
    }
}
