using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Repositories
{
    /// <summary>
    /// Provides the authentic license file read from a stream.
    /// </summary>
    public interface ILicenseFileStreamRepository : ILicenseFileRepository<IStream>
    {
    }
}
