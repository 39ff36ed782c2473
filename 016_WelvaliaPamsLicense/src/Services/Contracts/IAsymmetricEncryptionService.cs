/*
 * Declares asynchronous, cancellable encryption with a public certificate and decryption with a
 * private one, each taking a smartCardLock object supplied by the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Services.Contracts
{
  public interface IAsymmetricEncryptionService
  {
    [PublicAPI]
    Task<byte[]> EncryptDataAsync(
      byte[] clearBytes, IX509Certificate publicCertificate, object smartCardLock, CancellationToken cancellationToken);

    Task<byte[]> DecryptDataAsync(
      byte[] encryptedBytes, IX509Certificate privateCertificate, object smartCardLock, CancellationToken cancellationToken);
  }
}
