using System;
using System.IO;
using System.Linq;

using Welvalia.Aspects;
using Welvalia.Contracts.Attribute;
using Welvalia.Cryptography;
using Welvalia.Cryptography.Authentication;
using Welvalia.Identity;
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using Welvalia.Pams.License.Client.NativeHelpers;
using Welvalia.Pams.License.Client.Services.Contracts;

using SystemInterface.Attributes;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Client.Services
{
  /// <summary>
  /// A license file service that may be used to check authorign freedom and permission
  /// thruoghout an instance's lifetime.
  /// </summary>
  [RegisterAsPerCall(typeof(ILicenseFileClientService))]
  [GenerateFactory(typeof(ILicenseFileClientServiceFactory))]
  [DisposeCheckAspect]
  public class LicenseFileClientService : ILicenseFileClientServiceInternal
  {
    private readonly string applicationName;

    private readonly IAuthenticationStrategy authenticationStrategy;

    private readonly ILicenseFile licenseFile;

    private readonly IResourceProviderService resourceProviderService;
    private readonly IRightsProvider rightsProvider;

    /// <summary>
    /// Creates a new file client holding data and functions tailored around a single licensee and his/her licenses.
    /// Verification invocations are therefore simplified since no licensee has to be passed on anymore.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">If and when the given desired authentication strategy is not supported</exception>
    public LicenseFileClientService(
      IdentityBase fileOwner,
      SupportedAuthenticationStrategies desiredAuthenticationStrategy,
      IAuthenticationStrategyFactory authenticationStrategyFactory,
      IResourceProviderServiceFactory resourceProviderServiceFactory,
      IRightsProviderFactory rightsProviderFactory,
      IResourcesReaderService resourcesReaderService,
      ISecuredEntitiesReaderService securedEntitiesReaderService,
      string applicationName,
      ILicenseFileStorageService licenseFileStorageService)
    {
      this.applicationName = applicationName;

      this.licenseFile = licenseFileStorageService.GetLicenseFile(fileOwner, null);
      var correspondingIdentityFromLicenseFile = GetCorrespondingIdentityFromLicenseFile(this.licenseFile, fileOwner);
      this.authenticationStrategy = authenticationStrategyFactory.Create(desiredAuthenticationStrategy, correspondingIdentityFromLicenseFile);

      this.rightsProvider = rightsProviderFactory.Create(licenseFile, this.authenticationStrategy, this.applicationName, securedEntitiesReaderService);

      this.resourceProviderService = resourceProviderServiceFactory.Create(this.authenticationStrategy, resourcesReaderService);
    }

    private static IdentityBase GetCorrespondingIdentityFromLicenseFile(
      ILicenseFile licenseFile,
      IdentityBase allegedIdentity)
    {
      var matchingLicenseFileIdentity = licenseFile.FileOwner.Identities.Single(i => i.Equals(allegedIdentity));
      return matchingLicenseFileIdentity;

    }

    /// <summary>
    /// Returns the file that was loaded and will be used for related verification operations.
    /// </summary>
    public ILicenseFile GetLoadedLicenseFile()
    {
      return this.licenseFile;
    }

    /// <summary>
    /// Returns the certificate that was loaded and will be used for related verification operations.
    /// </summary>
    public IX509Certificate GetLoadedCertificate() => this.authenticationStrategy.GetCertificate();

    /// <summary>
    /// Determines if the given client is authenticated
    /// </summary>
    public bool IsIdentityAuthenticated()
    {
      return this.rightsProvider.IsIdentityAuthenticated();
    }

    /// <summary>
    /// Determines if the given right is granted on the given application, context and or licensee given.
    /// </summary>
    public bool IsRightGranted(string contextLiuid, string right)
    {
      return this.IsRightGranted(new[] { this.applicationName }, contextLiuid, right);
    }

    /// <summary>
    /// Determines if the given right is granted on the given application, context and or licensee given.
    /// </summary>
    public bool IsRightGranted(string[] application, string contextLiuid, string right)
    {
      return this.rightsProvider.IsGranted(application, contextLiuid, right);
    }

    /// <summary>
    /// Gets the license file resource (f.e. executable, executable configuration file, dll, png, xslt,...) referenced by the given resource 
    /// name in the given context and decrypts its content according to the desired cryptography key pair that was loaded in this instance.
    /// </summary>
    public async System.Threading.Tasks.Task<byte[]> GetResourceAsync(string resourceName, string contextLiuid)
    {
      var resource =
        await
          this.resourceProviderService.DecryptResourceAsync(this.licenseFile, this.applicationName, resourceName, contextLiuid).ConfigureAwait(false);
      return resource;
    }

    /// <summary>
    /// Determines if the given resource is available to the requester (given context)
    /// </summary>
    public bool HasResource(string resourceName, string contextLiuid)
    {
      return this.resourceProviderService.IsResourceAvailable(this.licenseFile, this.applicationName,
        resourceName, contextLiuid);
    }

    /// <summary>
    /// Performs application defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    /// <filterpriority>2</filterpriority>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing">
    ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.authenticationStrategy.Dispose();
      }
    }
  }

  [System.CodeDom.Compiler.GeneratedCode("DeveloperInTheFlow.FactoryGenerator", "1.0")]
  [System.Diagnostics.DebuggerNonUserCode]
  public class LicenseFileClientServiceFactory : Welvalia.Pams.License.Client.Services.Contracts.ILicenseFileClientServiceFactory
  {
    private readonly System.Func<Welvalia.Pams.License.Client.AuthenticationStrategies.IAuthenticationStrategyFactory> authenticationStrategyFactory;
    private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.IResourceProviderServiceFactory> resourceProviderServiceFactory;
    private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.IRightsProviderFactory> rightsProviderFactory;
    private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.IResourcesReaderService> resourcesReaderService;
    private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.ISecuredEntitiesReaderService> securedEntitiesReaderService;
    private readonly System.Func<Welvalia.Pams.License.Client.Services.Contracts.ILicenseFileStorageService> licenseFileStorageService;

    public LicenseFileClientServiceFactory(System.Func<Welvalia.Pams.License.Client.AuthenticationStrategies.IAuthenticationStrategyFactory> authenticationStrategyFactory, System.Func<Welvalia.Pams.License.Client.Services.Contracts.IResourceProviderServiceFactory> resourceProviderServiceFactory, System.Func<Welvalia.Pams.License.Client.Services.Contracts.IRightsProviderFactory> rightsProviderFactory, System.Func<Welvalia.Pams.License.Client.Services.Contracts.IResourcesReaderService> resourcesReaderService, System.Func<Welvalia.Pams.License.Client.Services.Contracts.ISecuredEntitiesReaderService> securedEntitiesReaderService, System.Func<Welvalia.Pams.License.Client.Services.Contracts.ILicenseFileStorageService> licenseFileStorageService)
    {
      this.authenticationStrategyFactory = authenticationStrategyFactory;
      this.resourceProviderServiceFactory = resourceProviderServiceFactory;
      this.rightsProviderFactory = rightsProviderFactory;
      this.resourcesReaderService = resourcesReaderService;
      this.securedEntitiesReaderService = securedEntitiesReaderService;
      this.licenseFileStorageService = licenseFileStorageService;
    }

    public Welvalia.Pams.License.Client.Services.Contracts.ILicenseFileClientService Create(Welvalia.Pams.License.IdentityBase fileOwner, Welvalia.Pams.License.Client.NativeHelpers.SupportedAuthenticationStrategies desiredAuthenticationStrategy, string applicationName)
    {
      return new global::Welvalia.Pams.License.Client.Services.LicenseFileClientService(fileOwner, desiredAuthenticationStrategy, this.authenticationStrategyFactory(), this.resourceProviderServiceFactory(), this.rightsProviderFactory(), this.resourcesReaderService(), this.securedEntitiesReaderService(), applicationName, this.licenseFileStorageService());
    }
  }
}
