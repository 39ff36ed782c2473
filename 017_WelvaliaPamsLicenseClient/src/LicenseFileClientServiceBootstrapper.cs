/*
 * Holds at most one client service at a time, created by the factory for the file owner passed to
 * LoadRightsForIdentities. Right, identity and resource checks are forwarded to that service.
 * Before loading, or after ResetRights or Dispose, those checks throw, while the two getters
 * return null. The other calls go straight to their collaborators and need no loaded rights:
 * certificates come from the smartcard enumeration, license files from a repository resolved out
 * of the Unity container, imports and Mcom saves from the storage services, and WriteLicenseFile
 * serializes into a folder it creates when missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Welvalia.Cryptography.Authentication.Smartcards;
using Welvalia.Pams.License.Client.Factories.Interfaces;
using Welvalia.Pams.License.Client.NativeHelpers;
using Welvalia.Pams.License.Client.Repositories;
using Welvalia.Pams.License.Client.Services.Contracts;
using Welvalia.Pams.License.Exceptions;
using Welvalia.Pams.License.Services.Contracts;
using SystemInterface.IO;
using SystemInterface.Security.Certificate;
using Unity;

namespace Welvalia.Pams.License.Client
{
    /// <summary>
    /// The root bootstrapper <see cref="LicenseFileClientServiceBootstrapperFactory"/> resolves: it keeps the client
    /// service of the identity whose rights were loaded last and passes the right, identity and resource checks to it.
    /// Until rights are loaded there is no license file, so those checks are refused as <see cref="NoMatchingLicenseFileException"/>.
    /// </summary>
    public sealed class LicenseFileClientServiceBootstrapper : ILicenseFileClientServiceBootstrapperInternal, IDisposable
    {
        /// <summary>
        /// Given to the factory for each client service. Scoped bootstrappers receive it as their
        /// one-entry application array.
        /// </summary>
        private readonly string applicationName;
        /// <summary>
        /// Used only to resolve the repository type named in GetLicenseFile.
        /// </summary>
        private readonly IUnityContainer container;
        private readonly SupportedAuthenticationStrategies desiredAuthenticationStrategy;
        private readonly IFile fileWrap;
        private readonly IForceDirectoryPresenceService forceDirectoryPresenceService;
        private readonly ILicenseFileClientServiceFactory licenseFileClientServiceFactory;
        private readonly ILicenseFileStorageForMcomService licenseFileStorageForMcomService;
        private readonly ILicenseFileStorageService licenseFileStorageService;
        private readonly IPath pathWrap;
        private readonly IScopedLicenseFileClientServiceBootstrapperFactory scopedLicenseFileClientServiceBootstrapperFactory;
        private readonly ISmartcardEnumerationService smartcardEnumerationService;
        private readonly IXmlSerializationService xmlSerializationService;
        /// <summary>
        /// The only mutable state. It is null until LoadRightsForIdentities and null again after
        /// ResetRights. This instance disposes it when it is replaced or reset.
        /// </summary>
        private ILicenseFileClientService licenseFileClientService;

        public LicenseFileClientServiceBootstrapper(
            string applicationName,
            SupportedAuthenticationStrategies desiredAuthenticationStrategy,
            IUnityContainer container,
            ILicenseFileClientServiceFactory licenseFileClientServiceFactory,
            ILicenseFileStorageService licenseFileStorageService,
            ILicenseFileStorageForMcomService licenseFileStorageForMcomService,
            ISmartcardEnumerationService smartcardEnumerationService,
            IScopedLicenseFileClientServiceBootstrapperFactory scopedLicenseFileClientServiceBootstrapperFactory,
            IXmlSerializationService xmlSerializationService,
            IForceDirectoryPresenceService forceDirectoryPresenceService,
            IPath pathWrap,
            IFile fileWrap)
        {
            this.applicationName = applicationName;
            this.desiredAuthenticationStrategy = desiredAuthenticationStrategy;
            this.container = container;
            this.licenseFileClientServiceFactory = licenseFileClientServiceFactory;
            this.licenseFileStorageService = licenseFileStorageService;
            this.licenseFileStorageForMcomService = licenseFileStorageForMcomService;
            this.smartcardEnumerationService = smartcardEnumerationService;
            this.scopedLicenseFileClientServiceBootstrapperFactory = scopedLicenseFileClientServiceBootstrapperFactory;
            this.xmlSerializationService = xmlSerializationService;
            this.forceDirectoryPresenceService = forceDirectoryPresenceService;
            this.pathWrap = pathWrap;
            this.fileWrap = fileWrap;
        }

        /// <summary>
        /// A null field becomes null through the cast and then throws
        /// NoMatchingLicenseFileException. Any service the factory returns must also implement the
        /// internal interface, or the explicit cast fails.
        /// </summary>
        private ILicenseFileClientServiceInternal LoadedService =>
            (ILicenseFileClientServiceInternal)this.licenseFileClientService
            ?? throw new NoMatchingLicenseFileException("No license file is loaded: load the rights for an identity first.");

        /// <summary>
        /// Unlike the checks, these getters return null instead of throwing when nothing is loaded.
        /// </summary>
        public ILicenseFile GetLoadedLicenseFile() => this.licenseFileClientService?.GetLoadedLicenseFile();

        public IX509Certificate GetLoadedCertificate() => this.licenseFileClientService?.GetLoadedCertificate();

        public Task<byte[]> GetResourceAsync(string resourceName, string contextLiuid) => this.LoadedService.GetResourceAsync(resourceName, contextLiuid);

        public bool HasResource(string resourceName, string contextLiuid) => this.LoadedService.HasResource(resourceName, contextLiuid);

        public IEnumerable<SmartcardCertificate> GetAvailableIdentityCertificates() => this.smartcardEnumerationService.GetCertificatesForPluggedSmartcards();

        public ILicenseFile GetLicenseFile<TLicenseFileProvider, TIdentifier>(TIdentifier identifier)
            where TLicenseFileProvider : ILicenseFileRepository<TIdentifier>
        {
            // The repository type chooses where the file comes from; with
            // ILicenseFileDiskFileRepository, for example, the identifier is a file Uri. The
            // repository is resolved anew on each call, so its lifetime follows its registration
            // in the container.
            return this.container.Resolve<TLicenseFileProvider>().Get(identifier);
        }

        public ILicenseFileClientServiceBootstrapper GetScopedBootstrapper(string applicationname)
        {
            // The new bootstrapper gets the given name, a one-entry array holding this instance's
            // application name, and this instance itself.
            return this.scopedLicenseFileClientServiceBootstrapperFactory.Create(applicationname, new[] { this.applicationName }, this);
        }

        public bool IsRightGranted(string contextLiuid, string right) => this.LoadedService.IsRightGranted(contextLiuid, right);

        /// <summary>
        /// The caller's application array is passed on unchanged. The two-argument overload passes
        /// none.
        /// </summary>
        public bool IsRightGranted(string[] application, string contextLiuid, string right) => this.LoadedService.IsRightGranted(application, contextLiuid, right);

        public bool IsIdentityAuthenticated() => this.LoadedService.IsIdentityAuthenticated();

        /// <summary>
        /// Works whether or not rights are loaded.
        /// </summary>
        public void ImportLicenseFile(ILicenseFile licenseFile) => this.licenseFileStorageService.ImportLicenseFile(licenseFile);

        public void SaveLicenseFileForMcom(ILicenseFile licenseFile) => this.licenseFileStorageForMcomService.SaveLicenseFileForMcom(licenseFile);

        /// <summary>
        /// The client service reads the license file stored for the file owner; the license owner is not needed for it.
        /// </summary>
        public void LoadRightsForIdentities(IdentityBase fileOwner, IdentityBase licenseOwner)
        {
            // The previous service is dropped and disposed first. If Create then throws, nothing
            // stays loaded, rather than the old identity's rights.
            this.ResetRights();
            // The strategy and the application name are the ones fixed at construction.
            this.licenseFileClientService = this.licenseFileClientServiceFactory.Create(fileOwner, this.desiredAuthenticationStrategy, this.applicationName);
        }

        public void WriteLicenseFile(ILicenseFile licenseFile, string fileStorage, string fileName)
        {
            // The path the service returns is used, so the file goes where that folder was made or
            // already exists.
            var folder = this.forceDirectoryPresenceService.CreateNonExistingDirectory(fileStorage);
            // FileMode.Create overwrites any existing file of that name. The using block closes
            // the stream even when serialization throws.
            using (var fileStream = this.fileWrap.Open(this.pathWrap.Combine(folder, fileName), FileMode.Create))
            {
                // Uses the namespace LicenseFile defines for its XML.
                this.xmlSerializationService.Serialize(fileStream, licenseFile, LicenseFile.LicenseServiceNamespace);
            }
        }

        public void ResetRights()
        {
            // The field is cleared before Dispose runs. If disposing throws, no service stays
            // reachable, and a second call finds null and disposes nothing.
            var service = this.licenseFileClientService;
            this.licenseFileClientService = null;
            service?.Dispose();
        }

        /// <summary>
        /// Only the loaded client service is released; the injected collaborators are not disposed
        /// here.
        /// </summary>
        public void Dispose() => this.ResetRights();
    }
}
