using System;
using System.Linq;
using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.API.Services.Language
{
    public class UILanguagesService : IUILanguagesService
    {
        /// <summary>
        /// Never returns null: any name that is not a supported UI language falls back to "English".
        /// </summary>
        public string GetUILanguageNameOrDefault(string preferredLanguageName)
        {
            var validLanguageName = GetNormalizedUILanguageName(preferredLanguageName);
            if (validLanguageName == null)
            {
                validLanguageName = SupportedUILanguages.English.ToString();
            }

            return validLanguageName;
        }

        public string GetNormalizedUILanguageName(string preferredLanguageName)
        {
            // Returns the enum member's own spelling, so "english" comes back as "English"; null when
            // nothing matches, including for null or empty input.
            return Enum.GetNames(typeof(SupportedUILanguages))
                .SingleOrDefault(a => string.Equals(a, preferredLanguageName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Same case-insensitive match as the normalizer, but empty input is rejected before the
        /// enum is searched.
        /// </summary>
        public bool IsLanguageValid(string preferredLanguageName)
        {
            if (string.IsNullOrEmpty(preferredLanguageName))
            {
                return false;
            }

            return Enum.GetNames(typeof(SupportedUILanguages)).Any(a => string.Equals(a, preferredLanguageName, StringComparison.CurrentCultureIgnoreCase));
        }

        public string DefaultUILanguage => SupportedUILanguages.English.ToString();
    }
}
