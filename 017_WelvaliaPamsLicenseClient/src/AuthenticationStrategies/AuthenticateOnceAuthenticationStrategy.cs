/*
 * Authenticates one alleged identity through the authentication service at most once, caches the
 * outcome, and reuses it both to hand out the certificate and to decrypt the symmetric key a
 * single time. GetCertificate and GetSymmetricKeyAsync each call CheckIdentityAuthenticity first,
 * and the key is then decrypted with the cached certificate. Both lazy steps share one AsyncLock
 * with double-checked null tests. Dispose releases the certificate held in the cached result.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Welvalia.Aspects;
using Welvalia.Pams.License.Client.AuthenticationServices;
using Welvalia.Pams.License.Exceptions;
using Nito.AsyncEx;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Client.AuthenticationStrategies
{
    /// <summary>
    /// It's an implementation of <see cref="IAuthenticationStrategy"/>.
    /// I holds a check result of identity authenticity and will re-use that for decryption of symmetric key.
    /// </summary>
    [DisposeCheckAspect]
    public class AuthenticateOnceAuthenticationStrategy : IAuthenticationStrategy
    {
        //readonly fields
        private readonly IdentityBase allegedIdentity;
        private readonly IAuthenticationService authenticationService;

        //mutable state
        private readonly AsyncLock checkIdentityAuthenticityLock = new AsyncLock();
        /// <summary>
        /// Null until the first authentication attempt; once set it is never reset, so a negative
        /// result is cached as well.
        /// </summary>
        private AuthenticateResult? authenticationResult;
        [CanBeNull]
        private byte[] symmetricKey;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="authenticationService"></param>
        /// <param name="allegedIdentity"></param>
        public AuthenticateOnceAuthenticationStrategy(IAuthenticationService authenticationService, IdentityBase allegedIdentity)
        {
            this.authenticationService = authenticationService;
            this.allegedIdentity = allegedIdentity;
        }

        /// <inheritdoc/>
        public bool CheckIdentityAuthenticity()
        {
            // The outer test skips the lock once a result exists; the inner test under the lock
            // makes only one racing caller invoke Authenticate.
            if (authenticationResult == null)
                using (checkIdentityAuthenticityLock.Lock())
                    if (authenticationResult == null)
                        authenticationResult = authenticationService.Authenticate(allegedIdentity);
            // Yields false when the cached result is negative.
            return authenticationResult?.Result ?? false;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Disposes the underlying certificate.</summary>
        /// <param name="certificate">The certificate to dispose.</param>
        private static void DisposeCertificate([CanBeNull]IX509Certificate certificate)
        {
            // Disposes the certificate obtained from the wrapper; a null wrapper is skipped.
            certificate?.GetCertificate().Dispose();
        }

        /// <inheritdoc/>
        public IX509Certificate GetCertificate()
        {
            CheckIdentityAuthenticity();
            // Throws when the cached result carries no certificate.
            if (authenticationResult?.Certificate == null)
                throw new LicenseFileNotAuthenticatedException("User authentication failed");
            return authenticationResult.Value.Certificate;
        }

        /// <inheritdoc/>
        public async Task<byte[]> GetSymmetricKeyAsync()
        {
            // The key is decrypted once and then served from the field.
            if (symmetricKey == null)
            {
                // Runs before LockAsync because it takes the same lock, and a Nito AsyncLock is
                // not reentrant.
                CheckIdentityAuthenticity();
                if (authenticationResult == null || !authenticationResult.Value.Result)
                    throw new LicenseFileNotAuthenticatedException("User authentication failed");
                // ConfigureAwait(false) avoids resuming on the caller's synchronization context.
                using (await checkIdentityAuthenticityLock.LockAsync()
                         .ConfigureAwait(false))
                    if (symmetricKey == null)
                    {
                        var authenticateResult = authenticationResult.Value;
                        var key = symmetricKey;
                        if (key == null)
                        {
                            key = await authenticationService.DecryptSymmetricKeyAsync(allegedIdentity, authenticateResult.Certificate)
                                    .ConfigureAwait(false);
                        }

                        symmetricKey = key;
                    }
            }

            // Every caller receives the same array instance.
            return symmetricKey;
        }

        /// <summary>Releases unmanaged and - optionally - managed resources.</summary>
        /// <param name="disposing">Indicates that managed and unmanaged resources shall be released. False for an application finalizer, true for an explicit Dispose call.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released on the finalizer path or when authentication never ran.
            if (disposing && authenticationResult.HasValue)
                DisposeCertificate(authenticationResult.Value.Certificate);
        }
    }
}
