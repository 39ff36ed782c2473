/*
 * Describes an identity held as two byte arrays, a cipher key and a certificate, that can be
 * compared for equality with other identities of this kind.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Welvalia.Pams.License
{
  [SuppressMessage("Performance", "CA1819:Properties should not return arrays", Justification = "We don't realy need to change this for the moment")]
  public interface ICertificateIdentity : IEquatable<ICertificateIdentity>
  {
    [PublicAPI]
    byte[] CipherKey { get; set; }

    [PublicAPI]
    byte[] LicenseCarrierCertificate { get; set; }
  }
}
