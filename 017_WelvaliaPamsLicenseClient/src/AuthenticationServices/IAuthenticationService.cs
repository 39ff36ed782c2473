using SystemInterface.Security.Certificate;
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Welvalia.Pams.License.Client.Exceptions;

namespace Welvalia.Pams.License.Client.AuthenticationServices
{
    /// <summary>
    /// Smartcard authentication of the alleged identity, and decryption of the symmetric key that
    /// protects license resources.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Authentifies an alleged identity, notifies a user if wrong smartcard has been inserted or if the appropriate certificate isn't available.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="allegedIdentity"/> is null</exception>
        /// <exception cref="InvalidOperationException">Thrown if Dispose() has been already called.</exception>
        /// <param name="allegedIdentity"></param>
        /// <returns></returns>
        AuthenticateResult Authenticate(IdentityBase allegedIdentity);
        /// <summary>
        /// Decrypts the symmetric key with the certificate matching the alleged identity; the
        /// result is what resource decryption depends on.
        /// </summary>
        Task<byte[]> DecryptSymmetricKeyAsync(IdentityBase allegedIdentity, IX509Certificate certificate);
    }
}
