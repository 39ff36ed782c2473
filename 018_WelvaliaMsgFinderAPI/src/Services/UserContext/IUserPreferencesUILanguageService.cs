/*
 * Contract for reading and storing a user's UI language, keyed by the user's AD name.
 */
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public interface IUserPreferencesUILanguageService
    {
        Task<string> GetUserUILanguage(string userAdName);
        /// <summary>
        /// Callers that omit the flags get useDefaultOnInvalidInputLanguage false and
        /// overwriteStoredLanguage true.
        /// </summary>
        Task SetUserUILanguage(string userAdName, string language, bool useDefaultOnInvalidInputLanguage = false,
            bool overwriteStoredLanguage = true);
    }
}
