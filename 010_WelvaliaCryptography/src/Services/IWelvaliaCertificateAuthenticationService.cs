/*
 * Contract with two true/false certificate checks: one takes the wrapped IX509Certificate
 * interface, the other a plain X509Certificate from the framework.
 */
using Welvalia.Aspects;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using SystemInterface.Security.Certificate;
namespace Welvalia.Cryptography.Services
{
  public interface IWelvaliaCertificateAuthenticationService
  {
    bool IsCertificateOfficialTemplatedPmeUser(IX509Certificate certificate);

    bool IsPamsCertificate(X509Certificate alledgedPamsCertificate);
  }
}
