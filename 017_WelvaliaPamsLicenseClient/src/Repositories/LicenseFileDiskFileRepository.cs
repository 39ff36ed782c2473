/*
 * Loads a license file from disk, addressed by a Uri whose LocalPath is the filesystem path. The
 * base class first opens that path as a stream to check authenticity. This class then opens the
 * path again and deserializes the XML into a LicenseFile.
 */
using SystemInterface.IO;
using SystemInterface.Attributes;
using Welvalia.Pams.License.Client.Contracts.Services;
using Welvalia.Pams.License.Services.Contracts;
using System;

namespace Welvalia.Pams.License.Client.Repositories
{
  /// <inheritdoc cref="ILicenseFileDiskFileRepository"/>
  public class LicenseFileDiskFileRepository : LicenseFileRepositoryBase<Uri>, ILicenseFileDiskFileRepository
  {
    private readonly IFile fileWrap;
    private readonly IXmlSerializationService xmlSerializationService;

    /// <summary>
    /// Initializes the <see cref="LicenseFileDiskFileRepository"/>.
    /// </summary>
    /// <param name="xmlSerializationService">The <see cref="IXmlSerializationService"/> to use.</param>
    /// <param name="fileWrap">The <see cref="IFile"/> to use.</param>
    /// <param name="licenseFileAuthenticationService">The <see cref="ILicenseFileAuthenticationService"/> to use.</param>
    public LicenseFileDiskFileRepository(IXmlSerializationService xmlSerializationService, IFile fileWrap,
      ILicenseFileAuthenticationService licenseFileAuthenticationService) : base(licenseFileAuthenticationService)
    {
      this.xmlSerializationService = xmlSerializationService;
      this.fileWrap = fileWrap;
    }

    /// <inheritdoc cref="LicenseFileRepositoryBase{T}"/>
    protected override ILicenseFile GetLicenseFileFromIdentifier(Uri identifier)
    {
      // This is a separate read from the stream the base class verified. The using block disposes
      // the stream once deserialization returns.
      using (IFileStream fileStream = fileWrap.OpenRead(identifier.LocalPath))
      {
        return xmlSerializationService.Deserialize<LicenseFile>(fileStream);
      }
    }

    /// <inheritdoc cref="LicenseFileRepositoryBase{T}"/>
    protected override IStream GetStreamWrapFromIdentifier(Uri identifier)
    {
      // The base Get owns this stream and disposes it after the authenticity check.
      return fileWrap.OpenRead(identifier.LocalPath);
    }
  }
}
