/*
 * Contract for building, from one end certificate, the certificate chain that an implementation
 * treats as trusted, returned as a sequence.
 */
using Welvalia.Aspects;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
namespace Welvalia.Cryptography.Services
{
  public interface ICertificateChainProviderService
  {
    IEnumerable<X509Certificate> BuildTrustedChainFromEndCertificate(X509Certificate2 endCertificate);
  }
}
