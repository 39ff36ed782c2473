/*
 * Holds two search settings: an activation-text flag and a language name.
 */
namespace Welvalia.MsgFinder.API.Services.Search
{
    public class AdditionalInfoContext
    {
        public bool UseActivationText { get; set; }
        public string LanguageEnglishName { get; set; }
    }
}
