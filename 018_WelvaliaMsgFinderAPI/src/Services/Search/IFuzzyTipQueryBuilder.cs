/*
 * Contract that turns fuzzy search parameters, plus an optional offset and limit, into a
 * SearchQuery.
 */
using Welvalia.MsgFinder.Common.Model.DTOs;

namespace Welvalia.MsgFinder.API.Services.Search
{
        public interface IFuzzyTipQueryBuilder
        {
            SearchQuery BuildSearchQuery(FuzzySearchParametersDto searchConditions, int? offset, int? limit);
        }
}
