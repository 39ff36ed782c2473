using JetBrains.Annotations;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// Lookup of rights only; callers must confirm authentication through IsIdentityAuthenticated
    /// themselves.
    /// </summary>
    public interface IRightsProvider
    {
        /// <summary>
        /// Verify if the requested rights is granted. This method just verifies if the rights exists on not. It does not verify if the identity has been authenticated etc.
        /// It is up to client to perform these actions.
        /// </summary>
        [PublicAPI]
        bool IsGranted(string contextLiuid, string right);

        /// <summary>
        /// Verify if the requested rights is granted - internal methods with specification of the application name, needed for ClientApp.
        /// This method just verifies if the rights exists on not. It does not verify if the identity has been authenticated etc.
        /// It is up to client to perform these actions.
        /// </summary>
        bool IsGranted(string[] applicationName, string contextLiuid, string right);

        /// <summary>
        /// Lets callers enforce the authentication precondition that IsGranted does not check.
        /// </summary>
        bool IsIdentityAuthenticated();
    }
}
