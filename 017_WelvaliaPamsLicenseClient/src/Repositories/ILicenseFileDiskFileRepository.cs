using System;

namespace Welvalia.Pams.License.Client.Repositories
{
    /// <summary>
    /// Provides the authentic license file stored at a file URI.
    /// </summary>
    public interface ILicenseFileDiskFileRepository : ILicenseFileRepository<Uri>
    {
    }
}
