using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    /// <summary>
    /// This service is responsible for managing user's preferences. It encapsulates database handling code
    /// needed for fetching and storing user-specific configuration settings.
    /// </summary>
    public interface IUserPreferencesService
    {
        /// <summary>
        /// Reads the stored UI language for the given AD user.
        /// </summary>
        Task<string> GetUserUILanguage(string userAdName);
        
        /// <summary>
        /// The flags decide whether an invalid language falls back to the default and whether an
        /// already stored language may be replaced.
        /// </summary>
        Task SetUserUILanguage(string userAdName, string language, bool useDefaultOnInvalidInputLanguage = false, bool overwriteStoredLanguage = true);
    }
}
