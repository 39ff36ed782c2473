using SystemInterface.Security.Certificate;
using System;
using System.Threading.Tasks;
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using JetBrains.Annotations;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    /// <summary>
    /// One service serves one file owner, strategy and application; disposing it also releases the
    /// authentication strategy it holds.
    /// </summary>
    public interface ILicenseFileClientService : IDisposable
    {
        /// <summary>
        /// Get the loaded license file. Only valid when only one is loaded using either PAMS.Client.exe or SendLicenseFile.exe.
        /// </summary>
        ILicenseFile GetLoadedLicenseFile();

        /// <summary>
        /// Get the loaded certificate. Only valid when only one is loaded using either PAMS.Client.exe or SendLicenseFile.exe.
        /// </summary>
        IX509Certificate GetLoadedCertificate();
        
        /// <summary>
        /// Allow to get at run time all the resources, be it files or arrays of bytes. This, with IsResourceAvailable, allows a generic approach for resources to be retrieved.
        /// When the resource isn't available <see cref="UnauthorizedResourceAccessException"/> is thrown.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        Task<byte[]> GetResourceAsync(string resourceName, string contextLiuid);

        /// <summary>
        /// Returns false rather than throwing when the resource is missing or not granted.
        /// </summary>
        bool HasResource(string resourceName, string contextLiuid);
        
        /// <summary>
        /// Note: CheckAuthenticity MUST have been called at least once before using this method!
        /// </summary>
        bool IsIdentityAuthenticated();

        /// <summary>
        /// Verify if the requested rights has been granted for the user. 
        /// 
        /// NOTE! CheckIsIdentityAuthenticated must be called and the method must return true before usage this method!
        /// CheckIsIdentityAuthenticated() is not called within the method.
        /// </summary>
        [PublicAPI]
        bool IsRightGranted(string contextLiuid, string right);
    }
}
