using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Welvalia.Contracts.Attribute;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Pams.License.Services.Contracts;
using PostSharp.Patterns.Diagnostics;
using SystemInterface.Attributes;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Services
{
    [RegisterAsPerCall(typeof(IAsymmetricEncryptionService))]
    [GenerateFactory(typeof(IAsymmetricEncryptionServiceFactory))]
    public class AsymmetricEncryptionService : IAsymmetricEncryptionService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsymmetricEncryptionService"/> class.
        /// </summary>
        /// <param name="rsaCryptoServiceProviderFactory">The RSA crypto service provider factory.</param>
        [Log(AttributePriority = 2)]
        public AsymmetricEncryptionService([NotNull] IRsaCryptoServiceProviderFactory rsaCryptoServiceProviderFactory)
        {
            this.rsaCryptoServiceProviderFactory = rsaCryptoServiceProviderFactory;
        }

        private readonly IRsaCryptoServiceProviderFactory rsaCryptoServiceProviderFactory;

        /// <summary>
        /// Decrypts the data.
        /// </summary>
        /// <param name="encryptedBytes">The encrypted bytes.</param>
        /// <param name="privateCertificate">The private certificate.</param>
        /// <param name="smartCardLock">The smart card lock.</param>
        /// <param name="cancellationToken">The CancellationToken.</param>
        /// <returns></returns>
        public Task<byte[]> DecryptDataAsync([NotNull] byte[] encryptedBytes, [NotNull] IX509Certificate privateCertificate, [NotNull] object smartCardLock,
            CancellationToken cancellationToken)
        {
            // The token is not passed to Task.Run here, so an already cancelled token still starts
            // the work and cancellation surfaces only from the checks inside the lock.
            return Task.Run(() => DecryptDataUnsafe(encryptedBytes, privateCertificate, smartCardLock, cancellationToken), CancellationToken.None);
        }

        /// <summary>
        /// Encrypts the data.
        /// </summary>
        /// <param name="clearBytes">The clear bytes.</param>
        /// <param name="publicCertificate">The public certificate.</param>
        /// <param name="smartCardLock">The smart card lock.</param>
        /// <param name="cancellationToken">The CancellationToken.</param>
        /// <returns></returns>
        public Task<byte[]> EncryptDataAsync([NotNull] byte[] clearBytes, [NotNull] IX509Certificate publicCertificate, [NotNull] object smartCardLock,
            CancellationToken cancellationToken)
        {
            // Passing the token to Task.Run means a token cancelled before scheduling yields a
            // cancelled task without touching the smart card.
            return Task.Run(() => EncryptDataUnsafe(clearBytes, publicCertificate, smartCardLock, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Decrypts the data unsafe.
        /// </summary>
        /// <param name="encryptedBytes">The encrypted bytes.</param>
        /// <param name="privateCertificate">The private certificate.</param>
        /// <param name="smartCardLock">The smart card lock.</param>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <returns></returns>
        private byte[] DecryptDataUnsafe(byte[] encryptedBytes, IX509Certificate privateCertificate, object smartCardLock, CancellationToken cancellationToken)
        {
            // All operations sharing this lock object run one at a time, so callers must pass the
            // same object for the same card.
            lock (smartCardLock)
            {
                // The provider is created inside the lock because opening the private key may
                // itself use the card.
                var provider = rsaCryptoServiceProviderFactory.CreatePrivate(privateCertificate);
                // Cancellation is checked after the possibly slow key access, before the decrypt
                // starts.
                cancellationToken.ThrowIfCancellationRequested();
                // False selects PKCS#1 v1.5 padding, so data must have been encrypted with the
                // same padding.
                var decryptedBytes = provider.Decrypt(encryptedBytes, false);
                // A result computed after cancellation is discarded rather than returned.
                cancellationToken.ThrowIfCancellationRequested();
                return decryptedBytes;
            }
        }

        /// <summary>
        /// Encrypts the data unsafe.
        /// </summary>
        /// <param name="clearBytes">The clear bytes.</param>
        /// <param name="publicCertificate">The public certificate.</param>
        /// <param name="smartCardLock">The smart card lock.</param>
        /// <param name="cancellationToken">cancellationToken</param>
        /// <returns>encrypted message</returns>
        private byte[] EncryptDataUnsafe(byte[] clearBytes, IX509Certificate publicCertificate, object smartCardLock, CancellationToken cancellationToken)
        {
            lock (smartCardLock)
            {
                var provider = rsaCryptoServiceProviderFactory.CreatePublic(publicCertificate);
                cancellationToken.ThrowIfCancellationRequested();
                // With PKCS#1 v1.5 padding the input must be at least 11 bytes shorter than the
                // key, for example at most 245 bytes with a 2048-bit key.
                var encryptedBytes = provider.Encrypt(clearBytes, false);
                cancellationToken.ThrowIfCancellationRequested();
                return encryptedBytes;
            }
        }
    }
}
