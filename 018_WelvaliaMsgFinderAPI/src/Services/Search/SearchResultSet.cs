/*
 * One page of result DTOs along with the overall match count.
 */
namespace Welvalia.MsgFinder.API.Services.Search
{
    public class SearchResultSet<TResultDto>
    {
        public TResultDto[] Results { get; set; }
        public int TotalCount { get; set; }
    }
}
