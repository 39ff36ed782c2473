/*
 * Describes a license file: its XML signature, a list of applications, creation and expiration
 * dates, owners, a note and a schema version, plus checks for expiry, integrity and data validity.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Welvalia.Pams.License.XmlDigSig;

namespace Welvalia.Pams.License
{
  public interface ILicenseFile
  {
    [PublicAPI]
    SignatureType Signature { get; set; }

    /// <summary>
    /// Applications is get-only, so callers change the list in place rather than replacing it.
    /// </summary>
    List<Application> Applications { get; }

    [PublicAPI]
    DateTime CreationDate { get; set; }

    [PublicAPI]
    DateTime ExpirationDate { get; set; }

    [PublicAPI]
    bool ExpirationDateSpecified { get; set; }

    [PublicAPI]
    User FileOwner { get; set; }

    [PublicAPI]
    User LicenseOwner { get; set; }

    [PublicAPI]
    string Note { get; set; }

    [PublicAPI]
    decimal SchemaVersion { get; set; }

    [PublicAPI]
    bool IsExpired();

    bool IsIntegrityValid();

    bool IsDataValid();
  }
}
