namespace Welvalia.MsgFinder.API.Services.Search
{
    /// <summary>
    /// Interface for a <a cref="SearchQuery"/> builder.
    /// </summary>
    public interface IQueryBuilder
    {
        /// <summary>
        /// Builds the <a cref="SearchQuery"/> from the provided search conditions.
        /// </summary>
        /// <param name="searchConditions">The search conditions.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="limit">The limit.</param>
        /// <returns></returns>
        SearchQuery BuildSearchQuery(SearchCondition[] searchConditions, int? offset, int? limit);
    }
}
