/*
 * Contract for reading the logged-in TUser and for logging in, either by AD name and session
 * language or through a legacy path.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.Entities;
using Microsoft.AspNetCore.Http;

namespace Welvalia.MsgFinder.API.Services.UserContext
{
    public interface ILoginService
    {
        TUser GetLoggedInUser();

        Task<bool> Login(string adName, string sessionLanguage);

        /// <summary>
        /// Unlike Login, this takes full user details, secured entities as one string and an
        /// authenticity token; both return a Task of bool.
        /// </summary>
        Task<bool> LegacyLogin(string userName,
            string firstName,
            string lastName,
            string shortName,
            string email,
            string securedEntities,
            string sessionLanguage,
            string authenticityToken);
    }
}
