/*
 * UI language rules: a default language, a validity check, name normalization, and a lookup by
 * preferred name that can return the default.
 */
namespace Welvalia.MsgFinder.API.Services.Language
{
    public interface IUILanguagesService
    {
        string DefaultUILanguage { get; }
        string GetUILanguageNameOrDefault(string preferredLanguageName);
        bool IsLanguageValid(string preferredLanguageName);
        string GetNormalizedUILanguageName(string preferredLanguageName);
    }
}
