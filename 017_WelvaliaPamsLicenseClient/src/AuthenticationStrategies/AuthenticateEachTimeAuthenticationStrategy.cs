/*
 * Authenticates the alleged identity through the authentication service on every call and never
 * reuses an earlier result. Each public query runs Authenticate first. GetCertificate and
 * GetSymmetricKeyAsync throw LicenseFileNotAuthenticatedException when no certificate comes back.
 * The symmetric key is decrypted by the service using the fresh certificate. The latest
 * certificate is kept so it can be disposed when it is replaced or when the strategy is disposed.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Welvalia.Aspects;
using Welvalia.Pams.License.Client.AuthenticationServices;
using Welvalia.Pams.License.Exceptions;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Client.AuthenticationStrategies
{
    /// <summary>
    /// This authentication strategy authenticates the user everytime.
    /// </summary>
    public class AuthenticateEachTimeAuthenticationStrategy : IAuthenticationStrategy
    {
        /// <summary>
        /// Identity passed unchanged to every Authenticate and DecryptSymmetricKeyAsync call.
        /// </summary>
        private readonly IdentityBase allegedIdentity;

        private readonly IAuthenticationService authenticationService;

        /// <summary>
        /// Holds the certificate from the latest successful authentication, and this class disposes
        /// it. It stays null until an authentication succeeds.
        /// </summary>
        [CanBeNull]
        private IX509Certificate lastCertificate;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticateEachTimeAuthenticationStrategy"/> class.
        /// </summary>
        /// <param name="authenticationService">The authentication service to use.</param>
        /// <param name="allegedIdentity">The identity to authenticate with.</param>
        public AuthenticateEachTimeAuthenticationStrategy(IAuthenticationService authenticationService, IdentityBase allegedIdentity)
        {
            this.authenticationService = authenticationService;
            this.allegedIdentity = allegedIdentity;
        }

        /// <inheritdoc />
        public bool CheckIdentityAuthenticity()
        {
            return this.Authenticate().Result;
        }

        /// <inheritdoc />
        [Dispose]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public IX509Certificate GetCertificate()
        {
            var authenticationResult = this.Authenticate();
            if (authenticationResult.Certificate == null)
            {
                throw new LicenseFileNotAuthenticatedException("User authentication failed");
            }

            return authenticationResult.Certificate;
        }

        /// <inheritdoc />
        public async Task<byte[]> GetSymmetricKeyAsync()
        {
            // Authenticates again even if GetCertificate just did, so every key request needs its
            // own successful authentication.
            var authenticationResult = this.Authenticate();
            if (authenticationResult.Certificate == null)
            {
                throw new LicenseFileNotAuthenticatedException("User authentication failed");
            }

            return await this.authenticationService.DecryptSymmetricKeyAsync(this.allegedIdentity, authenticationResult.Certificate).ConfigureAwait(false);
        }

        private AuthenticateResult Authenticate()
        {
            var result = this.authenticationService.Authenticate(this.allegedIdentity);
            // A failed attempt, which returns a null certificate, leaves the previously stored
            // certificate in place.
            if (result.Certificate != null)
            {
                // The older certificate is disposed before it is replaced, so only one stored
                // certificate is held at a time.
                this.DisposeCertificate(this.lastCertificate);
                this.lastCertificate = result.Certificate;
            }

            return result;
        }

        private void DisposeCertificate([CanBeNull] IX509Certificate certificate)
        {
            // Disposes the underlying certificate obtained through GetCertificate(). A null
            // argument does nothing.
            certificate?.GetCertificate().Dispose();
        }

        #region IDisposable Support
        [Welvalia.Aspects.Locking]
        [DisposeCheck(AttributePriority = 5)]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeCertificate(this.lastCertificate);
            }
        }
        #endregion // #IDisposable Support
    }
}
