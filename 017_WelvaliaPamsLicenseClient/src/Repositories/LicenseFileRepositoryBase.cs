/*
 * Get opens a stream for the identifier, checks it with the authentication service and disposes
 * it, and only then asks the subclass for the license object. A failed check throws
 * LicenseFileNotAuthenticatedException, so no license is returned.
 */
using Welvalia.Pams.License.Client.Contracts.Services;
using Welvalia.Pams.License.Exceptions;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Repositories
{
  /// <inheritdoc cref="ILicenseFileRepository{T}"/>
  public abstract class LicenseFileRepositoryBase<T> : ILicenseFileRepository<T>
  {
    private readonly ILicenseFileAuthenticationService licenseFileAuthenticationService;

    protected LicenseFileRepositoryBase(ILicenseFileAuthenticationService licenseFileAuthenticationService)
    {
      this.licenseFileAuthenticationService = licenseFileAuthenticationService;
    }

    /// <inheritdoc cref="ILicenseFileRepository{T}"/>
    public virtual ILicenseFile Get(T identifier)
    {
      using (IStream licenseFileStream = GetStreamWrapFromIdentifier(identifier))
      {
        CheckAuthenticity(licenseFileStream);
      }

      // The license comes from a second read of the identifier, not from the verified stream.
      return GetLicenseFileFromIdentifier(identifier);
    }

    protected abstract ILicenseFile GetLicenseFileFromIdentifier(T identifier);

    protected abstract IStream GetStreamWrapFromIdentifier(T identifier);

    protected void CheckAuthenticity(IStream licenseFileStream)
    {
      // A false result from the authentication service stops Get before any deserialization
      // happens.
      if (!licenseFileAuthenticationService.VerifyAuthenticity(licenseFileStream))
        throw new LicenseFileNotAuthenticatedException("The license file is not authentic!");
    }
  }
}
