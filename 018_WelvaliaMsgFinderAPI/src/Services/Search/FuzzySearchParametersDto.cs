/*
 * Input for a fuzzy tip search: required text, optional language name and optional tip type code.
 */
namespace Welvalia.MsgFinder.API.Services.Search
{
    public class FuzzySearchParametersDto
    {
        public string SearchText { get; set; }
        public string Language { get; set; }
        public string TipType { get; set; }
    }
}
