using System;
using System.Threading.Tasks;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// The two methods throw differently: IsResourceAvailable returns false, while
    /// DecryptResourceAsync throws ArgumentException for a missing resource.
    /// </summary>
    public interface IResourceProviderService
    {
        /// <summary>
        /// Use this before DecryptResourceAsync to avoid its ArgumentException.
        /// </summary>
        bool IsResourceAvailable(ILicenseFile licenseFile, string applicationName, string resourceName, string contextLiuid);

        /// <summary>
        /// Allow to get at run time all the resources, be it files or arrays of bytes. This, with IsResourceAvailable, allows a generic approach for resources to be retrieved.
        /// When the resource isn't available an <see cref="ArgumentException"/> is thrown.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="contextLiuid"></param>
        Task<byte[]> DecryptResourceAsync(ILicenseFile licenseFile, string applicationName, string resourceName, string contextLiuid);
    }
}
