/*
 * Authenticates a certificate-based identity against a certificate on a plugged smart card, then
 * decrypts that identity's symmetric key with the card. Authenticate turns the identity into an
 * X.509 certificate and, under a lock shared by every instance, loops: it asks for a PIN, finds
 * the plugged card certificate whose raw data matches, and checks the PIN through CheckPassword. A
 * wrong PIN writes retry details into a context passed to the next prompt, and any other failure
 * ends the attempt and blocks that identity from trying again straight away.
 * DecryptSymmetricKeyAsync takes the same lock, so decryption and PIN checks on cards never
 * overlap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.Aspects;
using Welvalia.Contracts.UserInterface;
using Welvalia.Cryptography.Authentication.Smartcards;
using Welvalia.Cryptography.Authentication.Smartcards.Exceptions;
using Welvalia.Pams.License.Client.NativeHelpers;
using Welvalia.Pams.License.Client.PasswordProviders;
using Welvalia.Pams.License.Client.PasswordProviders.Exceptions;
using Welvalia.Pams.License.Client.PasswordVerificationServices;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Pams.License.Services.Contracts;
using JetBrains.Annotations;
using SystemInterface.Security.Certificate;
using SystemWrapper.IO;
using SystemWrapper.Security.Certificate;
using Welvalia.Cryptography.SignatureVerification;

namespace Welvalia.Pams.License.Client.AuthenticationServices
{
    /// <summary>
    /// Allow the user to authenticate with a smart card.
    /// </summary>
    [DisposeCheckAspect]
    public class SmartcardAuthenticationService : IAuthenticationService, IDisposable
    {
        /// <summary>
        /// Each dependency is stored as given in the constructor and none is checked for null here.
        /// </summary>
        private readonly IAsymmetricEncryptionService asymmetricEncryptionService;
        private readonly ICertificatePinSetterService certificatePinSetterService;
        private readonly IUserNotificationService notificationService;
        private readonly IPasswordProvider passwordProvider;
        /// <summary>
        /// Holds the constructor's array, and CheckPassword needs at most one entry whose IsFor
        /// accepts a card.
        /// </summary>
        private readonly IEnumerable<IMinidriverPasswordVerificationService> passwordVerificationServices;
        private readonly IRsaCryptoServiceProviderFactory rsaCryptoServiceProviderFactory;
        private readonly ISmartcardEnumerationService smartcardEnumerationService;
        /// <summary>
        /// Its token is checked in CheckPassword and passed to decryption, and Dispose releases it.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Set when an identity's attempt ends in a fatal error, so the next Authenticate call for
        /// an equal identity fails at once instead of prompting again; any call for a different
        /// identity clears it.
        /// </summary>
        private IdentityBase fatalErrorHappendFor;
        /// <summary>
        /// Static, so one lock serialises card access across all instances, including the
        /// decryption calls that receive it.
        /// </summary>
        private static readonly object SmartcardLock=new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartcardAuthenticationService"/> class.
        /// </summary>
        /// <param name="passwordProvider">The password provider.</param>
        /// <param name="smartcardEnumerationService">The smartcard enumeration service.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="rsaCryptoServiceProviderFactory">The RSA cryptographic service provider factory.</param>
        /// <param name="asymmetricEncryptionService">The asymmetric encryption service.</param>
        /// <param name="certificatePinSetterService">The certificate pin setter service.</param>
        /// <param name="passwordVerificationServices">The password verification services.</param>
        public SmartcardAuthenticationService(IPasswordProvider passwordProvider,
                                              ISmartcardEnumerationService smartcardEnumerationService,
                                              IUserNotificationService notificationService,
                                              IRsaCryptoServiceProviderFactory rsaCryptoServiceProviderFactory,
                                              IAsymmetricEncryptionService asymmetricEncryptionService,
                                              ICertificatePinSetterService certificatePinSetterService,
                                              IMinidriverPasswordVerificationService[] passwordVerificationServices)
        {
            this.passwordProvider = passwordProvider;
            this.notificationService = notificationService;
            this.rsaCryptoServiceProviderFactory = rsaCryptoServiceProviderFactory;
            this.smartcardEnumerationService = smartcardEnumerationService;
            // The token source is created here and belongs to this instance.
            cancellationTokenSource = new CancellationTokenSource();
            this.asymmetricEncryptionService = asymmetricEncryptionService;
            this.certificatePinSetterService = certificatePinSetterService;
            this.passwordVerificationServices = passwordVerificationServices;
        }

        #region implements IAuthenticationService

        /// <summary>
        /// Authenticates the specified <see cref="allegedIdentity" />.
        /// </summary>
        /// <param name="allegedIdentity">The alleged identity.</param>
        /// <returns>
        ///   <c>true</c> if the user authentication succeeds; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentException">The specified identity cannot be authentified by the smartcard authentication service : {0}, allegedIdentity</exception>
        public AuthenticateResult Authenticate([NotNull] IdentityBase allegedIdentity)
        {
            // Equal identities are compared with Equals, so a new object that equals the failed
            // identity is also refused.
            if (fatalErrorHappendFor != null && fatalErrorHappendFor.Equals(allegedIdentity))
            {
                return new AuthenticateResult {Result = false, Reason = NegativeResultReason.FatalError};
            }

            // Cleared before the identity is checked, so a failed record for another identity no
            // longer blocks anyone.
            fatalErrorHappendFor = null;
            // Throws ArgumentException, before the lock is taken, if the identity is not an
            // ICertificateIdentity.
            var allegedCertificate = GetX509CertificateFromCertificateIdentity(
                GetCertificateIdentityFromAllegedIdentity(allegedIdentity));

            // The PIN prompt runs inside the lock, so another instance waiting on card access
            // stays blocked while the user types.
            lock (SmartcardLock)
            {
                // One context lasts for the whole loop, so retry counts set by CheckPassword reach
                // the next RequestPassword call.
                var context=new SmartcardAuthenticationContext();
                while (true)
                {
                    SecureString pwd;
                    try
                    {
                        pwd = passwordProvider.RequestPassword(allegedIdentity, context);
                    }
                    catch (UserCancelledException)
                    {
                        return new AuthenticateResult {Result = false, Reason = NegativeResultReason.UserCancelled};
                    }

                    SmartcardCertificate matchingCertificate;

                    try
                    {
                        // The plugged cards are listed again on each pass, so a card pulled out
                        // between prompts is noticed.
                        matchingCertificate = GetMatchingCertificateFromSmartcards(allegedCertificate);
                    }
                    catch (InvalidOperationException)
                    {
                        // No plugged card holds a matching certificate, which
                        // GetMatchingCertificateFromSmartcards signals with
                        // InvalidOperationException.
                        return new AuthenticateResult
                        {
                            Result = false, Reason = NegativeResultReason.SmartcardNoLongerPlugged
                        };
                    }

                    try
                    {
                        // False means only a wrong PIN, and the loop prompts again. Blocked cards,
                        // cryptographic errors, cancellation and other exceptions reach the catch
                        // below.
                        if (CheckPassword(matchingCertificate, pwd, context))
                        {
                            return new AuthenticateResult
                            {
                                Result = true,
                                Certificate = matchingCertificate.Certificate
                            };
                        }
                    }
                    catch (Exception)
                    {
                        // Fallback, when the PIN entry dialog is cancelled, the card reader cannot access the smart
                        // card anymore. Calling the authentication service would result in an infinite loop,
                        // therefore we have to store if that case has occurred and stop the authentication process.
                        fatalErrorHappendFor = allegedIdentity;

                        return new AuthenticateResult {Result = false, Reason = NegativeResultReason.FatalError};
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the symmetric key asynchronously.
        /// </summary>
        /// <param name="allegedIdentity">The alleged identity.</param>
        /// <param name="certificate">The certificate.</param>
        /// <returns></returns>
        public async Task<byte[]> DecryptSymmetricKeyAsync([NotNull] IdentityBase allegedIdentity,
                                                           [NotNull] IX509Certificate certificate)
        {
            // CipherKey is the encrypted key, and a non-certificate identity throws
            // ArgumentException here.
            var encryptedKey = GetCertificateIdentityFromAllegedIdentity(allegedIdentity).CipherKey;
            // Passing SmartcardLock lets decryption wait for any running authentication on the
            // card.
            return await asymmetricEncryptionService.DecryptDataAsync(encryptedKey, certificate, SmartcardLock,
                cancellationTokenSource.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The source is only disposed, not cancelled, and an unset field is skipped.
                cancellationTokenSource?.Dispose();
            }
        }

        #endregion

        private static ICertificateIdentity GetCertificateIdentityFromAllegedIdentity(IdentityBase allegedIdentity)
        {
            // The cast and the type test agree, so the value returned is never null.
            var certificateIdentity = allegedIdentity as ICertificateIdentity;

            if (allegedIdentity is ICertificateIdentity == false)
            {
                throw new ArgumentException(
                    $"The specified identity cannot be authentified by the smartcard authentication service : {allegedIdentity}");
            }

            return certificateIdentity;
        }

        private static IX509Certificate GetX509CertificateFromCertificateIdentity(
            ICertificateIdentity certificateIdentity)
        {
            // Builds the certificate from the identity's LicenseCarrierCertificate, passing null
            // for the factory's second argument.
            var allegedCertificate =
                new X509CertificateFactoryWrap(new FileWrap(), new PathWrap()).Create(
                    certificateIdentity.LicenseCarrierCertificate, null);

            return allegedCertificate;
        }

        private bool CheckPassword(SmartcardCertificate matchingCertificate, SecureString pwd,
            SmartcardAuthenticationContext context)
        {
            try
            {
                // The private key is attached to this certificate object, and that same object
                // later receives the PIN.
                var clientCert = matchingCertificate.Certificate.GetCertificate();

                // The key is opened from the card's provider and container names.
                var provider = rsaCryptoServiceProviderFactory.CreatePrivate(matchingCertificate.ProviderName,
                    matchingCertificate.ContainerName);

                clientCert.PrivateKey = provider;

                var ct = cancellationTokenSource.Token;
                // If cancellation has been requested, OperationCanceledException escapes
                // CheckPassword and Authenticate treats it as a fatal error.
                ct.ThrowIfCancellationRequested();

                try
                {
                    // SingleOrDefault throws if more than one service claims the card, and when
                    // none claims it no extra check runs and only the PIN setter sees the
                    // password.
                    passwordVerificationServices
                        .SingleOrDefault(service => service.IsFor(matchingCertificate.LinkedSmartcard))
                        ?.VerifyPassword(pwd, matchingCertificate.LinkedSmartcard);
                    // Reached only if verification did not throw, and it stores the PIN on the
                    // certificate's private key.
                    certificatePinSetterService.SetPrivateKeyPin(clientCert, pwd);

                    return true;
                }
                catch (Win32Exception ex)
                {
                    // A wrong PIN becomes InvalidPasswordException, which the outer catch below
                    // turns into a false result.
                    if (ex.NativeErrorCode == (int) WindowsSmartCardAuthenticationErrorCode.SCARD_W_WRONG_CHV)
                    {
                        throw new InvalidPasswordException();
                    }

                    // Turned into CardBlockedException, which the outer handler reports and
                    // rethrows.
                    if (ex.NativeErrorCode == -2146434964) //<-- card is blocked.
                    {
                        throw new CardBlockedException();
                    }

                    // Any other Win32 error is shown to the user, the provider is disposed, and
                    // the original exception is rethrown, which Authenticate treats as fatal.
                    notificationService.NotifyUserOfException(ex);
                    provider.Dispose();
                    throw;
                }
            }
            catch (InvalidPasswordException ex)
            {
                // Catches wrong-PIN exceptions from the verification service and those built from
                // SCARD_W_WRONG_CHV, so the next prompt can show the remaining retries.
                context.RemainingRetries = ex.RemainingRetries;
                context.InvalidPasswordEntered = true;
            }
            catch (CardBlockedException)
            {
                // Reports a new Win32Exception with the blocked-card code instead of the caught
                // exception.
                notificationService.NotifyUserOfException(new Win32Exception(-2146434964));

                throw;
            }
            catch (CryptographicException ex)
            {
                // Cryptographic failures, such as opening the key or setting the PIN, are reported
                // and then rethrown.
                notificationService.NotifyUserOfException(ex);

                throw;
            }

            // Only the InvalidPasswordException path gets here, so false always means a wrong PIN.
            return false;
        }

        private SmartcardCertificate GetMatchingCertificateFromSmartcards(IX509Certificate alledgedCertificate)
        {
            var smartcards = smartcardEnumerationService.GetCertificatesForPluggedSmartcards();

            try
            {
                // Certificates match when their raw data strings are equal. With no match, First
                // throws InvalidOperationException, and with several matches the first in list
                // order wins.
                return smartcards.First(cert => cert.Certificate.GetRawCertDataString() == alledgedCertificate.GetRawCertDataString());
            }
            catch (InvalidOperationException ex)
            {
                // The wrapped exception keeps the InvalidOperationException type that Authenticate
                // maps to SmartcardNoLongerPlugged.
                throw new InvalidOperationException("Certificate is not registered.", ex);
            }
        }
    }

}
