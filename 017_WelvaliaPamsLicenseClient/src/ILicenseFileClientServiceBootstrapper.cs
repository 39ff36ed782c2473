using System;
using System.Collections.Generic;
using Welvalia.Cryptography;
using Welvalia.Cryptography.Authentication.Smartcards;
using Welvalia.Pams.License.Client.NativeHelpers;
using SystemInterface.Security.Certificate;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
using Welvalia.Pams.License.Client.Repositories;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Welvalia.Contracts.UserInterface;
using Welvalia.Identity.Contracts;
using Unity.Lifetime;

namespace Welvalia.Pams.License.Client
{
    /// <summary>
    /// Bootstrapper providing facility to easily instantiate a ILicenseFileClientService, with the right authentication strategy.
    /// The bootstrapper merely checks if the authentication strategy (AuthenticateEachTime or AuthenticateOnce) is consistent with a ILicenseFileClientService
    /// and that, as a consequence, a SmartcardAuthenticationService (which handles the authentication strategy in this case) need to have a IPasswordProvider injected.
    /// In case of failure, a AuthenticationStrategyNotConsistentWithServiceException will be thrown.
    /// </summary>
    public interface ILicenseFileClientServiceBootstrapper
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
        /// Companion check to GetResourceAsync; asking here first lets a caller avoid the
        /// UnauthorizedResourceAccessException on a resource the license does not grant in that
        /// context.
        /// </summary>
        bool HasResource(string resourceName, string contextLiuid);

        /// <summary>
        /// Get the list of certificates matching the user's provided identity (in a test license, contains only the CN).
        /// </summary>
        IEnumerable<SmartcardCertificate> GetAvailableIdentityCertificates();

        /// <summary>
        /// Returns license file for a given provider.
        /// </summary>
        /// <typeparam name="TLicenseFileProvider">Type of license file provider</typeparam>
        /// <typeparam name="TIdentifier">Type of identifier for license file provider</typeparam>
        /// <param name="identifier">identifier for license file provider</param>
        /// <returns>instance of <see cref="ILicenseFile"/></returns>
        ILicenseFile GetLicenseFile<TLicenseFileProvider, TIdentifier>(TIdentifier identifier) where TLicenseFileProvider : ILicenseFileRepository<TIdentifier>;

        /// <summary>
        /// Create an instance of <see cref="ILicenseFileClientServiceBootstrapper"/> for a specified application name. 
        /// Method allows obtaining <see cref="ILicenseFileClientServiceBootstrapper"/> scoped to the application named <paramref name="applicationname"/>.
        /// As a consequent effect any call to <see cref="ILicenseFileClientServiceBootstrapper"/> will try to match with given application name.
        /// NOTE!
        /// - If the license file contains two application licenses - X and X&Y, it is better to call 'GetScopedBootstrapper(X&Y)'
        /// since this better defines the scope. Best practice is to chain two calls: GetScopedBootstrapper('Parent'), then GetScopedBootstrapper('Parent&Child').
        /// - If the license file contains two application licenses - X and X&Y, please use 'GetScopedBootstrapper(Y)'.
        /// In both cases the scoped application name is required. 
        /// It allows to check if the proper license is given in the check licenses method.
        /// </summary>
        /// <param name="applicationname">Application name which defines scope of license usage</param>
        /// <returns>instance of <see cref="ILicenseFileClientServiceBootstrapper"/></returns>
        [PublicAPI]
        ILicenseFileClientServiceBootstrapper GetScopedBootstrapper(string applicationname);

        /// <summary>
        /// Verify if the requested rights has been granted for the user.
        /// 
        /// NOTE! CheckIsIdentityAuthenticated must be called and the method must return true before usage this method!
        /// CheckIsIdentityAuthenticated() is not called within the method.
        /// </summary>
        [PublicAPI]
        bool IsRightGranted(string contextLiuid, string right);

        /// <summary>
        /// Importing given license file to the CurrentUser Local Storage, in the Pams folder.
        /// Note: The license file will not be overwritten by this method.
        /// </summary>
        /// <param name="licenseFile">Instance of <see cref="ILicenseFile"/></param>
        [PublicAPI]
        void ImportLicenseFile([NotNull] ILicenseFile licenseFile);

        /// <summary>
        /// Saving license for the Mcom needs < fileowner> and < licenseOwner> in form: CN='somecn'
        /// </summary>
        /// <param name="licenseFile"></param>
        [PublicAPI]
        void SaveLicenseFileForMcom(ILicenseFile licenseFile);

        /// <summary>
        /// Load the rights for the identity which opens the license file and for the one which created the file, be it the same one or not.
        /// </summary>
        [PublicAPI]
        void LoadRightsForIdentities(IdentityBase fileOwner, IdentityBase licenseOwner);
        
        /// <summary>
        /// Writting of the license file
        /// </summary>
        [PublicAPI]
        void WriteLicenseFile(ILicenseFile licenseFile, string fileStorage, string fileName);

        /// <summary>
        /// Verify if the identity is authenticated
        /// </summary>
        bool IsIdentityAuthenticated();

        /// <summary>
        /// Resset permissions/ rights cache
        /// </summary>
        [PublicAPI]
        void ResetRights();
    }
}
