/*
 * Builds a fresh Unity dependency-injection container for each request, fills it with the license
 * client's interface-to-class mappings, and resolves a license file client service bootstrapper
 * from it. The public Create registers the default mappings first and then lets the caller's
 * notification service and password provider replace the defaults. The private Create then builds
 * a folder storage service for the working directory and puts it into the container. Only after
 * that does it resolve the bootstrapper, passing in the application name and the chosen
 * authentication strategy. Singleton registrations are scoped to that one container, so
 * bootstrappers from separate calls share no service instances.
 */
using Welvalia.Contracts.UserInterface;
using Welvalia.Cryptography.Authentication.Smartcards;
using Welvalia.Cryptography.SignatureVerification;
using Welvalia.Identity;
using Welvalia.Identity.Contracts;
using Welvalia.Pams.License.Client.AuthenticationServices;
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using Welvalia.Pams.License.Client.Contracts.Services;
using Welvalia.Pams.License.Client.NativeHelpers;
using Welvalia.Pams.License.Client.PasswordProviders;
using Welvalia.Pams.License.Client.PasswordVerificationServices;
using Welvalia.Pams.License.Client.Services;
using Welvalia.Pams.License.Client.Repositories;
using Welvalia.Pams.License.Client.Services.Contracts;
using Welvalia.Pams.License.Factories;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Pams.License.Services;
using Welvalia.Pams.License.Services.Contracts;
using Unity.Lifetime;
using Unity.Resolution;
using Unity;
using Unity.Injection;
using Unity.Registration;
using Welvalia.Pams.License.Client.Factories;
using Welvalia.Pams.License.Client.Factories.Interfaces;
using Welvalia.Cryptography.Services;

namespace Welvalia.Pams.License.Client
{
    public sealed class LicenseFileClientServiceBootstrapperFactory : ILicenseFileClientServiceBootstrapperFactory
    {
        public ILicenseFileClientServiceBootstrapper Create(
            string applicationName,
            string workingDirectory,
            NativeHelpers.SupportedAuthenticationStrategies desiredAuthenticationStrategy,
            IUserNotificationService userNotificationService = null,
            IPasswordProvider passwordProvider = null)
        {
            // Each call gets its own container, so every ContainerControlledLifetimeManager
            // singleton below is created at most once per returned bootstrapper graph. Nothing is
            // shared across calls.
            var container = new UnityContainer();

            // Defaults must be registered before the optional instances below. A later
            // registration for the same interface replaces the earlier one, so reversing the order
            // would silently discard the caller's services.
            RegisterKnownTypes(container);

            // When null is passed, the MessageBoxBasedUserNotificationService mapping from
            // RegisterKnownTypes stays in effect.
            if (userNotificationService != null)
            {
                // Registered as an existing instance, so every consumer resolved from this
                // container receives exactly this object instead of a container-built
                // MessageBoxBasedUserNotificationService.
                container.RegisterInstance(userNotificationService);
            }

            // When null is passed, consumers get the container-managed
            // WinformsUIAskedOnceAndCachedPasswordProvider singleton.
            if (passwordProvider != null)
            {
                container.RegisterInstance(passwordProvider);
            }
            
            // Hands the now-configured container to the private overload, which performs all
            // resolution.
            return Create(applicationName, workingDirectory, desiredAuthenticationStrategy, container);                           
        }

        /// <summary>
        /// Resolution happens here rather than in the public method, so the container already holds
        /// every default and caller override when the first Resolve runs.
        /// </summary>
        private static ILicenseFileClientServiceBootstrapper Create(string applicationName, string workingDirectory,
            NativeHelpers.SupportedAuthenticationStrategies desiredAuthenticationStrategy,
            IUnityContainer container)
        {
            // The storage factory is resolved as a container singleton and asked for a service
            // bound to workingDirectory. The directory is therefore fixed for everything resolved
            // later from this container.
            var licenseFileStorageService = container.Resolve<ILicenseFileFolderStorageServiceFactory>().Create(workingDirectory);
            // Registering the created service as an instance makes the container inject this exact
            // directory-bound object. It is stored under the declared return type of the factory's
            // Create, so it is supplied wherever that type is a dependency, rather than a new
            // object being built.
            container.RegisterInstance(licenseFileStorageService);

            // Resolving the bootstrapper also builds its whole dependency graph. The bootstrapper
            // is registered as transient, so each Resolve yields a new instance, but the
            // singletons it depends on come from this container.
            var bootstrapper = container.Resolve<ILicenseFileClientServiceBootstrapper>(
                new DependencyOverride(typeof (string), applicationName),
                new DependencyOverride(typeof (NativeHelpers.SupportedAuthenticationStrategies), desiredAuthenticationStrategy));

            return bootstrapper;
        }

        private void RegisterKnownTypes(IUnityContainer container)
        {
            container.RegisterType<IRsaCryptoServiceProviderFactory, RsaCryptoServiceProviderFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAuthenticationStrategyFactory, AuthenticationStrategyFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAuthenticationService, SmartcardAuthenticationService>(new ContainerControlledLifetimeManager());
            // This is a named registration, so it is used only when this interface is resolved
            // with the name "MinidriverPasswordVerificationService". An unnamed Resolve of the
            // interface does not find it. Being transient, every such resolve creates a new
            // instance.
            container.RegisterType<IMinidriverPasswordVerificationService, MinidriverPasswordVerificationService>("MinidriverPasswordVerificationService", new TransientLifetimeManager());
            container.RegisterType<IMiniDriverFactory, MiniDriverFactory>(new ContainerControlledLifetimeManager());
            // Transient, so every resolve builds a new repository. The singleton services it
            // receives are still shared within the container.
            container.RegisterType<ILicenseFileWebServiceRepository, LicenseFileWebServiceRepository>(
               new TransientLifetimeManager(),
               new InjectionConstructor(
                   "Pams_Internet_WebService",
                   typeof(IXmlSerializationService),
                   typeof(ILicenseFileAuthenticationService),
                   typeof(IAuthenticationService)));
            container.RegisterType<ILiuidDefinitionProvider, FixedLiuidDefintionProvider>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILiuipValidatorFactory, LiuipValidatorFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRightsProviderFactory, RightsProviderFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IRightsProvider, RightsProvider>(new ContainerControlledLifetimeManager());
            // The empty InjectionConstructor forces DateTimeWrap's parameterless constructor.
            // Otherwise Unity would choose the constructor with the most parameters.
            container.RegisterType<SystemInterface.IDateTime, SystemWrapper.DateTimeWrap>(new ContainerControlledLifetimeManager(), new InjectionConstructor());
            container.RegisterType<ISignatureVerificationService, SignatureVerificationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseFileFolderStorageServiceFactory, LicenseFileFolderStorageServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseFileDiskFileRepository, LicenseFileDiskFileRepository>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseFileStreamRepository, LicenseFileStreamRepository>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISignatureVerificationService, SignatureVerificationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IWelvaliaCertificateAuthenticationService, WelvaliaCertificateAuthenticationService>(new ContainerControlledLifetimeManager());
            // This default is replaced when a passwordProvider is passed to the public Create.
            container.RegisterType<IPasswordProvider, WinformsUIAskedOnceAndCachedPasswordProvider>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICertificateChainProviderService, CertificateChainProviderService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IIdentitiesToFilenameMappingsPersistenceServiceFactory, IdentitiesToFilenameMappingsPersistenceServiceFactory>(
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor(typeof(IXmlSerializationService)));
            container.RegisterType<IXmlSerializationService, XmlSerializationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseFileFilenameGenerator, LicenseFileFilenameGenerator>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISmartcardInvokerService, SmartcardInvokerService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISmartcardEnumerationService, SmartcardEnumerationService>(new ContainerControlledLifetimeManager());
            // This default is replaced when a userNotificationService is passed to the public
            // Create.
            container.RegisterType<IUserNotificationService, MessageBoxBasedUserNotificationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseFileAuthenticationService, LicenseFileAuthenticationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IWinformsUIAskedOnceAndCachedFormFactory, WinformsUIAskedOnceAndCachedFormFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISmartcardFactory, SmartcardFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISmartcardReaderFactory, SmartcardReaderFactory>(new ContainerControlledLifetimeManager());
            // The scoped bootstrapper factory is a singleton of this container, so whatever it
            // obtains from the container belongs to this same per-call scope.
            container.RegisterType<IScopedLicenseFileClientServiceBootstrapperFactory, ScopedLicenseFileClientServiceBootstrapperFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IApplicationProvider, ApplicationProvider>(new ContainerControlledLifetimeManager());
            // Transient, so each Resolve of this interface builds a new bootstrapper. The private
            // Create resolves it once per call.
            container.RegisterType<ILicenseFileClientServiceBootstrapper, LicenseFileClientServiceBootstrapper>(new TransientLifetimeManager());
            container.RegisterType<ILicenseFileClientServiceFactory, LicenseFileClientServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILicenseFileStorageForMcomService, LicenseFileStorageForMcomService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IForceDirectoryPresenceService, ForceDirectoryPresenceService>(new ContainerControlledLifetimeManager());
            // The file-system wrappers are singletons, so all consumers in the container share one
            // instance of each.
            container.RegisterType<SystemInterface.IO.IPath, SystemWrapper.IO.PathWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.IO.IFile, SystemWrapper.IO.FileWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.IO.IDirectory, SystemWrapper.IO.DirectoryWrap>(new ContainerControlledLifetimeManager());
            // Each certificate wrapper and its factory is mapped as a container singleton. Every
            // consumer in the container therefore receives the same wrapper instance rather than a
            // new one per resolve.
            container.RegisterType<SystemInterface.Security.Certificate.IKeyInfoX509Data, SystemWrapper.Security.Certificate.KeyInfoX509DataWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IKeyInfoX509DataFactory, SystemWrapper.Security.Certificate.KeyInfoX509DataFactoryWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509Certificate2Collection, SystemWrapper.Security.Certificate.X509Certificate2CollectionWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509Certificate2CollectionFactory, SystemWrapper.Security.Certificate.X509Certificate2CollectionFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509Chain, SystemWrapper.Security.Certificate.X509ChainWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509ChainElement, SystemWrapper.Security.Certificate.X509ChainElementWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509ChainElementCollection, SystemWrapper.Security.Certificate.X509ChainElementCollectionWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509ChainElementCollectionFactory, SystemWrapper.Security.Certificate.X509ChainElementCollectionFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509ChainElementEnumerator, SystemWrapper.Security.Certificate.X509ChainElementEnumeratorWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509ChainElementFactory, SystemWrapper.Security.Certificate.X509ChainElementFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509ChainFactory, SystemWrapper.Security.Certificate.X509ChainFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509Store, SystemWrapper.Security.Certificate.X509StoreWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509StoreFactory, SystemWrapper.Security.Certificate.X509StoreFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509Certificate, SystemWrapper.Security.Certificate.X509CertificateWrap>(new ContainerControlledLifetimeManager());
            container.RegisterType<SystemInterface.Security.Certificate.IX509CertificateFactory, SystemWrapper.Security.Certificate.X509CertificateFactory>(new ContainerControlledLifetimeManager());
            // Each service here is registered together with its factory, and both are container
            // singletons. The service resolved directly and whatever the factory exposes are
            // separate registrations.
            container.RegisterType<ISecuredEntitiesReaderServiceFactory, SecuredEntitiesReaderServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISecuredEntitiesReaderService, SecuredEntitiesReaderService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISymmetricEncryptionServiceFactory, SymmetricEncryptionServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISymmetricEncryptionService, SymmetricEncryptionService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IResourcesReaderServiceFactory, ResourcesReaderServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IResourcesReaderService, ResourcesReaderService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IResourceProviderServiceFactory, ResourceProviderServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IResourceProviderService, ResourceProviderService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAsymmetricEncryptionServiceFactory, AsymmetricEncryptionServiceFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAsymmetricEncryptionService, AsymmetricEncryptionService>(new ContainerControlledLifetimeManager());
            // The AES factory is shared across the container, so every consumer that depends on
            // IAesFactory gets the same factory object.
            container.RegisterType<IAesFactory, AesFactory>(new ContainerControlledLifetimeManager());
            // This is the last mapping. Everything the bootstrapper graph needs must be registered
            // by this point, because the private Create resolves from the container immediately
            // after the optional overrides.
            container.RegisterType<ICertificatePinSetterService, CertificatePinSetterService>(new ContainerControlledLifetimeManager());
        }
    }
}
