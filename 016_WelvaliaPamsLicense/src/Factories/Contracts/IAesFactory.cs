/*
 * Supplies Aes instances, either from a given key and IV or with neither.
 */
using System.Security.Cryptography;

namespace Welvalia.Pams.License.Factories.Contracts
{
  public interface IAesFactory
  {
    Aes Create(byte[] key, byte[] initializationVector);

    Aes Create();
  }
}
