/*
 * Links a license owner identity and a file owner identity to a file name.
 */
using JetBrains.Annotations;

namespace Welvalia.Pams.License
{
  public interface IIdentitiesToFilenameMapping
  {
    [PublicAPI]
    IdentityBase LicenseOwner { get; set; }

    [PublicAPI]
    IdentityBase FileOwner { get; set; }

    [PublicAPI]
    string Filename { get; set; }
  }
}
