using Welvalia.MsgFinder.Common.Constants;

namespace Welvalia.MsgFinder.Common.Services.Authentication
{
    /// <summary>
    /// Implements legacy authentication
    /// </summary>
    public interface ILegacyAuthenticationService
    {
        /// <summary>
        /// Validates legacy authentication
        /// </summary>
        /// <param name="user">User name</param>
        /// <param name="securedEntities">Secured entities from POST parameters</param>
        /// <param name="authenticityToken">Authenticity token from POST parameters</param>
        /// <returns>If details pass the validation, true is returned.</returns>
        bool IsValid(string user, string securedEntities, string authenticityToken);

        /// <summary>
        /// Maps secured entities to permissions array
        /// </summary>
        /// <param name="securedEntities">Secured entities from POST parameters</param>
        /// <returns>Returns array of permissions</returns>
        Permission[] MapSecuredEntitiesToPermissions(string securedEntities);
    }
}
