/*
 * Declares asynchronous encryption and decryption with an explicit key and IV, plus generators
 * that produce a key and an IV for those calls.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Welvalia.Pams.License.Services.Contracts
{
  public interface ISymmetricEncryptionService
  {
    [PublicAPI]
    Task<byte[]> EncryptDataAsync(byte[] clearData, byte[] key, byte[] initializationVector);

    Task<byte[]> DecryptDataAsync(byte[] cipherData, byte[] key, byte[] initializationVector);

    [PublicAPI]
    byte[] GenerateInitializationVector();

    [PublicAPI]
    byte[] GenerateKey();
  }
}
