using System.Linq;
using Welvalia.Identity;
using Welvalia.Identity.Contracts;
using Welvalia.Pams.License.Client.AuthenticationStrategies;
using Welvalia.Pams.License.Client.Services.Contracts;
using Welvalia.Pams.License.Services;
using SystemInterface.Attributes;

namespace Welvalia.Pams.License.Client.Services
{
  /// <summary>
  /// Provides the permission to work with an application.
  /// </summary>
  [GenerateFactory(typeof(IRightsProviderFactory))]
  public class RightsProvider : IRightsProvider
  {
    private readonly string applicationName;
    private readonly IAuthenticationStrategy authenticationStrategy;
    private readonly ILicenseFile licenseFile;
    private readonly ISecuredEntitiesReaderService securedEntitiesReaderService;

    /// <summary>
    /// Initializes the <see cref="RightsProvider"/>.
    /// </summary>
    /// <param name="licenseFile">The license file to use.</param>
    /// <param name="authenticationStrategy">The authentication method.</param>
    /// <param name="applicationName">Name of the application.</param>
    /// <param name="securedEntitiesReaderService">Service to read out the enitites.</param>
    public RightsProvider(ILicenseFile licenseFile, IAuthenticationStrategy authenticationStrategy,
      string applicationName, ISecuredEntitiesReaderService securedEntitiesReaderService)
    {
      this.authenticationStrategy = authenticationStrategy;
      this.licenseFile = licenseFile;
      this.applicationName = applicationName;
      this.securedEntitiesReaderService = securedEntitiesReaderService;
    }

    /// <see cref="IRightsProvider"/>
    public bool IsGranted(string contextLiuid, string right)
    {
      // This is the single-application form of the overload below, using the name given at
      // construction.
      return IsGranted(new[] {applicationName}, contextLiuid, right);
    }

    /// <see cref="IRightsProvider"/>
    public bool IsGranted(string[] applications, string contextLiuid, string right)
    {
      // The license file is read only when authentication succeeds, because && stops at the first
      // false.
      return IsIdentityAuthenticated() && IsAllowedByLicenseFile(applications, contextLiuid, right);
    }

    /// <see cref="IRightsProvider"/>
    public bool IsIdentityAuthenticated()
    {
      // This checks only who the user is. It does not look at the license file.
      return authenticationStrategy.CheckIdentityAuthenticity();
    }


    private bool IsAllowedByLicenseFile(string[] applications, string connectionContext, string right)
    {
      // The right must match an entity exactly and case-sensitively. The license file is read
      // again on every call, so date changes apply at once.
      return securedEntitiesReaderService.GetAuthorizedSecuredEntities(applications, connectionContext, licenseFile).Any(r => r == right);
    }
  }
}
