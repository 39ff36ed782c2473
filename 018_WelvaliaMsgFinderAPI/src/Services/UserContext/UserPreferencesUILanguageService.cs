/*
 * Gets and sets a user's UI language inside the packed user preferences, finding the user by
 * directory name. A read returns the stored language, or the default language when the user is
 * missing or nothing is stored. A write first checks the requested language and replaces an
 * invalid one with the default or throws. It then overwrites the stored value, or writes only when
 * the stored value is not a valid language. Every write normalizes the name and calls
 * SaveChangesAsync at once.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using Welvalia.MsgFinder.API.Services.Language;
using Welvalia.MsgFinder.Common.Exceptions;
using Welvalia.MsgFinder.Common.Model;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public class UserPreferencesUILanguageService : IUserPreferencesUILanguageService
    {
        public ILiMsgContext LiMsgContext { get; }
        public IUILanguagesService UILanguagesService { get; }

        public UserPreferencesUILanguageService(ILiMsgContext liMsgContext, IUILanguagesService uiLanguagesService)
        {
            LiMsgContext = liMsgContext;
            UILanguagesService = uiLanguagesService;
        }

        public async Task<string> GetUserUILanguage(string userAdName)
        {
            TUser user = await LiMsgContext.Users.SingleOrDefaultAsync(_ => _.AdName == userAdName);
            // The stored value is returned as it is, without being checked; only null or empty
            // falls back to the default.
            return GetValidUILanguageOrDefault(user);
        }

        public async Task SetUserUILanguage(string userAdName, string language, bool useDefaultOnInvalidInputLanguage = false, bool overwriteStoredLanguage = true)
        {
            string languageToStore = language;
            // The language is checked before the database lookup, so an invalid input with
            // fallback off throws before any query runs.
            if (!UILanguagesService.IsLanguageValid(language))
            {
                if (useDefaultOnInvalidInputLanguage)
                {
                    languageToStore = UILanguagesService.DefaultUILanguage;
                }
                else
                {
                    throw new MsgFinderException("invalid language");
                }
            }

            // SingleOrDefaultAsync throws if two users share the directory name.
            TUser user = await LiMsgContext.Users.SingleOrDefaultAsync(_ => _.AdName == userAdName);
            if (user == null)
            {
                throw new MsgFinderException("user not found");
            }

            // Example with overwrite off: if the stored language is valid nothing is saved; if it
            // is empty or not recognized, the requested or default language is written.
            if (overwriteStoredLanguage)
            {
                await UpdateUserPreferredLanguage(languageToStore, user);
            }
            else
            {
                // check stored UI language and set new UI language only if
                // currently language is not stored
                string currentStoredLanguage = user.UnpackUserPreferences().UILanguage;

                if (!UILanguagesService.IsLanguageValid(currentStoredLanguage))
                {
                    await UpdateUserPreferredLanguage(languageToStore, user);
                }
            }
        }

        private string GetValidUILanguageOrDefault(TUser user)
        {
            string uiLanguage = user?.UnpackUserPreferences().UILanguage;
            if (!string.IsNullOrEmpty(uiLanguage))
            {
                return uiLanguage;
            }
            return UILanguagesService.DefaultUILanguage;
        }

        private async Task UpdateUserPreferredLanguage(string language, TUser user)
        {
            // Normalization happens inside this helper, so both update branches store the
            // normalized name.
            string languageToStore = UILanguagesService.GetNormalizedUILanguageName(language);

            user.SetUserPreference(a => a.UILanguage = languageToStore);
            await LiMsgContext.SaveChangesAsync();
        }
    }
}
