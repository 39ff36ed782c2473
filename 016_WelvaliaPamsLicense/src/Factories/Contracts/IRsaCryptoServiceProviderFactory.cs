/*
 * Declares how RSACryptoServiceProvider instances are obtained: private ones from a wrapped
 * certificate or from a provider and container name, and public ones from a wrapped certificate or
 * a plain X509Certificate2.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Factories.Contracts
{
  public interface IRsaCryptoServiceProviderFactory
  {
    RSACryptoServiceProvider CreatePrivate(IX509Certificate privateCertificate);

    RSACryptoServiceProvider CreatePublic(X509Certificate2 publicCertificate);
    RSACryptoServiceProvider CreatePrivate(string providerName, string containerName);

    RSACryptoServiceProvider CreatePublic(IX509Certificate publicCertificate);
  }
}
