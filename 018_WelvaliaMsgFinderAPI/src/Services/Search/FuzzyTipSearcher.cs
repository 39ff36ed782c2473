/*
 * Executes a prepared fuzzy tip query through the Entity Framework context. Each row is read as a
 * FuzzyTipSearchResult and mapped to a DTO that leaves out the count and ranks. The total reported
 * for the result set comes from the count column repeated on the rows.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.Extensions.Logging;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class FuzzyTipSearcher : ISearcher<FuzzyTipSearchResultDto>
    {
        public ILiMsgContext LiMsgContext { get; }
        public ILogger<FuzzyTipSearcher> Logger { get; }


        public FuzzyTipSearcher(ILiMsgContext liMsgContext, ILogger<FuzzyTipSearcher> logger)
        {
            LiMsgContext = liMsgContext;
            Logger = logger;
        }

        public async Task<SearchResultSet<FuzzyTipSearchResultDto>> Search(SearchQuery searchQuery, string sessionLanguage, SearchCondition[] conditions = null)
        {
            await LiMsgContext.Database.Connection.OpenAsync();
            // Raw SQL columns are matched to FuzzyTipSearchResult properties by name, and the
            // SqlParameters are passed as an object array.
            var results = await LiMsgContext.Database.SqlQuery<FuzzyTipSearchResult>(searchQuery.SqlString,
                searchQuery.Parameters.Cast<object>().ToArray()).ToListAsync();
            
            return new SearchResultSet<FuzzyTipSearchResultDto>
            {
                Results = results.Select(CreateTipTextSearchResultDto).ToArray(),
                TotalCount = results.FirstOrDefault()?.TotalCount ?? 0
            };
        }


        private FuzzyTipSearchResultDto CreateTipTextSearchResultDto(FuzzyTipSearchResult fuzzyTipSearchResult)
        {
            return new FuzzyTipSearchResultDto
            {
                Id = fuzzyTipSearchResult.Id,
                Text = fuzzyTipSearchResult.Text,
                TipTypeId = fuzzyTipSearchResult.TipTypeId,
                LanguageId = fuzzyTipSearchResult.LanguageId
            };
        }
    }

    /// <summary>
    /// Shape of one raw query row; TotalCount repeats the full match count on each row.
    /// </summary>
    public class FuzzyTipSearchResult
    {
        public int Id { get; set; }
        public int TipTypeId { get; set; }
        public int LanguageId { get; set; }
        public string Text { get; set; }
        public int TotalCount { get; set; }

    }

    /// <summary>
    /// Per-result data returned to callers, without the count or the rank columns.
    /// </summary>
    public class FuzzyTipSearchResultDto
    {
        public int Id { get; set; }
        public int TipTypeId { get; set; }
        public string Text { get; set; }
        public int LanguageId { get; set; }
    }
}
