/*
 * Reads and writes a user's UI language, kept in the user's packed preferences and found by
 * directory name. Reading falls back to the default language when the user or the stored value is
 * missing. Writing validates the input language and either substitutes the default or throws. It
 * then either overwrites the stored value or only fills it when no valid value is stored. Each
 * write normalizes the language name and saves the context right away.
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
    public class UserPreferencesService : IUserPreferencesService
    {
        public ILiMsgContext LiMsgContext { get; }
        public IUILanguagesService UILanguagesService { get; }

        public UserPreferencesService(ILiMsgContext liMsgContext, IUILanguagesService uiLanguagesService)
        {
            LiMsgContext = liMsgContext;
            UILanguagesService = uiLanguagesService;
        }

        public async Task<string> GetUserUILanguage(string userAdName)
        {
            TUser user = await LiMsgContext.Users.SingleOrDefaultAsync(_ => _.AdName == userAdName);
            // A missing user or an empty stored value gives the default; a stored value is
            // returned without checking its validity.
            return GetValidUILanguageOrDefault(user);
        }

        public async Task SetUserUILanguage(string userAdName, string language, bool useDefaultOnInvalidInputLanguage = false, bool overwriteStoredLanguage = true)
        {
            string languageToStore = language;
            // Validation runs before the user lookup, so an invalid language with fallback off
            // throws even when the user does not exist.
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

            TUser user = await LiMsgContext.Users.SingleOrDefaultAsync(_ => _.AdName == userAdName);
            if (user == null)
            {
                throw new MsgFinderException("user not found");
            }

            // Example with overwrite off: a valid stored language leaves everything unchanged,
            // while an empty or unrecognized stored value is replaced by languageToStore.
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
            // Normalizing here makes both write branches store the same form of the name.
            string languageToStore = UILanguagesService.GetNormalizedUILanguageName(language);

            user.SetUserPreference(a => a.UILanguage = languageToStore);
            await LiMsgContext.SaveChangesAsync();
        }
    }
}
