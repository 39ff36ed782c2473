/*
 * A parsed search term with every meaning it might carry; HasDefiniteIntention is true only when
 * exactly one meaning is possible and it matches.
 */
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class SearchCondition
    {
        public string Value { get; set; }
        public SearchIntention[] PossibleIntentions { get; set; }

        public bool HasDefiniteIntention(SearchIntention testIntention)
        {
            return PossibleIntentions.Length == 1 && PossibleIntentions[0] == testIntention;
        }
    }
}
