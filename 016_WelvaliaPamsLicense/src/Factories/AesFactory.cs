/*
 * Creates AES instances with a 256-bit key size, either holding a given key and IV or empty so a
 * new key or IV can be generated.
 */
using System.Security.Cryptography;
using Welvalia.Contracts.Attribute;
using Welvalia.Pams.License.Factories.Contracts;

namespace Welvalia.Pams.License.Factories
{
    /// <inheritdoc />
    [RegisterAsPerCall(typeof(IAesFactory))]
    public class AesFactory : IAesFactory
    {
        /// <summary>
        /// The size is in bits, so keys generated from the parameterless Create are 32 bytes long.
        /// </summary>
        private const int KeySize = 256;

        /// <inheritdoc />
        public Aes Create(byte[] key, byte[] initializationVector) =>
            new AesCryptoServiceProvider
            {
                KeySize = KeySize,
                Key = key,
                IV = initializationVector
            };

        /// <inheritdoc />
        public Aes Create() =>
            new AesCryptoServiceProvider
            {
                KeySize = KeySize
            };
    }
}
