/*
 * Encrypts and decrypts byte arrays with AES and generates fresh keys and IVs, getting every AES
 * instance from the injected factory. Encryption and decryption both build an AES object from the
 * given key and IV, pick its encryptor or decryptor, and hand it to TransformDataAsync, which
 * reads the source through a CryptoStream into memory. Because the await sits inside the using
 * block, the AES object is disposed only after the transform has finished.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Pams.License.Services.Contracts;
using Welvalia.Contracts.Attribute;
using SystemInterface.Attributes;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.IO;

namespace Welvalia.Pams.License.Services
{
    /// <inheritdoc />
    [GenerateFactory(typeof(ISymmetricEncryptionServiceFactory))]
    [RegisterAsPerCall(typeof(ISymmetricEncryptionService))]
    public class SymmetricEncryptionService : ISymmetricEncryptionService
    {
        private readonly IAesFactory aesFactory;

        public SymmetricEncryptionService([NotNull] IAesFactory aesFactory)
        {
            this.aesFactory = aesFactory;
        }

        /// <inheritdoc />
        public async Task<byte[]> DecryptDataAsync(byte[] cipherData, byte[] key, byte[] initializationVector)
        {
            using (var aes = this.aesFactory.Create(key, initializationVector))
            {
                // With the default PKCS7 padding, a wrong key, a wrong IV or truncated cipher data
                // usually fails here with a CryptographicException.
                return await this.TransformDataAsync(cipherData, aes, CryptoStreamMode.Read, aes.CreateDecryptor).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task<byte[]> EncryptDataAsync(byte[] clearData, byte[] key, byte[] initializationVector)
        {
            using (var aes = this.aesFactory.Create(key, initializationVector))
            {
                // Reading through an encryptor yields the cipher text, padded to whole 16-byte
                // blocks, so 20 clear bytes become 32 and 16 clear bytes also become 32.
                return await this.TransformDataAsync(clearData, aes, CryptoStreamMode.Read, aes.CreateEncryptor).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public byte[] GenerateInitializationVector()
        {
            using (var aes = this.aesFactory.Create())
            {
                aes.GenerateIV();
                // The IV matches the 128-bit AES block size, so it is 16 bytes long.
                return aes.IV;
            }
        }

        /// <inheritdoc />
        public byte[] GenerateKey()
        {
            using (var aes = this.aesFactory.Create())
            {
                aes.GenerateKey();
                return aes.Key;
            }
        }

        /// <summary>
        /// Transforms data using Aes with provided cryptoStreamMode and transformation function.
        /// </summary>
        /// <param name="sourceData">The source data.</param>
        /// <param name="aes">The Aes instance.</param>
        /// <param name="cryptoStreamMode">The crypto stream mode.</param>
        /// <param name="transformationFunc">The transformation function.</param>
        /// <returns>The transformed data.</returns>
        [ExcludeFromCodeCoverage]
        private async Task<byte[]> TransformDataAsync(byte[] sourceData, Aes aes, CryptoStreamMode cryptoStreamMode, Func<byte[], byte[], ICryptoTransform> transformationFunc)
        {
            // The factory has already set the key and IV on aes, so these are the caller's values.
            var cryptoTransform = transformationFunc(aes.Key, aes.IV);
            using (var streamWithSource = new MemoryStream(sourceData))
            using (var cryptoStream = new CryptoStream(streamWithSource, cryptoTransform, cryptoStreamMode))
            using (var workingMemory = new MemoryStream())
            {
                // Copying to the end makes the CryptoStream process the final block, which is
                // where padding is added or removed.
                await cryptoStream.CopyToAsync(workingMemory).ConfigureAwait(false);
                return workingMemory.ToArray();
            }
        }
    }
}
