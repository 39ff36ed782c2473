using System.Collections.Generic;
using System.Linq;
using System.Security;
using JetBrains.Annotations;
using Welvalia.Identity.Contracts;
using Welvalia.Pams.License.Client.Services.Contracts;
using SystemInterface;

namespace Welvalia.Pams.License.Client.Services
{
  /// <summary>
  /// Provides the entities how are provided by the applications in the licenses inside the license file.
  /// </summary>
  public abstract class SecuredEntitiesReaderServiceBase
  {
    private readonly IDateTime dateTimeWrap;
    private readonly ILiuipValidatorFactory liuipValidatorFactory;


    protected SecuredEntitiesReaderServiceBase(ILiuipValidatorFactory liuipValidatorFactory,
      [NotNull] IDateTime dateTimeWrap,
      [NotNull] IApplicationProvider applicationProvider)
    {
      this.liuipValidatorFactory = liuipValidatorFactory;
      this.dateTimeWrap = dateTimeWrap;
      ApplicationProvider = applicationProvider;
    }

    protected IApplicationProvider ApplicationProvider { get; }

    /// <summary>
    /// Gets all redundancy free, all loaded license entities for the argument requested applications.
    /// </summary>
    /// <param name="applications">The requested applications.</param>
    /// <param name="connectionContext">The connection context.</param>
    /// <param name="licenseFile">The license file.</param>
    /// <returns>All authorized entities.</returns>
    public IEnumerable<string> GetAuthorizedSecuredEntities(string[] applications, string connectionContext,
      ILicenseFile licenseFile)
    {
      // An empty list, not null, is returned when no application matches, so callers can always
      // enumerate the result.
      var authorizedEntities = new List<string>();

      Application availableApplication = ApplicationProvider.GetApplication(licenseFile, applications);
      if (availableApplication == null)
        return authorizedEntities;
      // Each valid license names one option by id, and only options of this application are looked
      // up.
      List<Option> availableRoles = availableApplication.Options;
      foreach (var license in GetValidLicences(availableApplication, connectionContext))
      {
        // A license whose option id matches no option adds nothing and is skipped without error.
        int referencedRoleId = license.Product.OptionId;
        var validRole = availableRoles.FirstOrDefault(r => r.Id == referencedRoleId);
        // The same entity can be added more than once when several valid licenses name the same
        // option.
        if (validRole != null)
          authorizedEntities.AddRange(GetEntities(validRole));
      }
      return authorizedEntities;
    }

    /// <summary>
    /// A license counts only if it started strictly before now, has either no end date or an end at
    /// or after now, and has at least one domain the validator accepts. The result is lazy and runs
    /// when the caller enumerates it.
    /// </summary>
    private IEnumerable<License> GetValidLicences(Application application, string connectionContext)
    {
      // The time is read once, so every license is checked against the same instant.
      var now = dateTimeWrap.Now.DateTimeInstance;
      // One validator is built per call and is applied to the domain definitions of each license.
      var liuipValid = liuipValidatorFactory.GetLiuipValidator(connectionContext);
      // ReSharper disable once UnusedVariable
      return application.Licenses.Where(t =>
        t.GrantedFrom < now && (!t.GrantedUntilSpecified || (t.GrantedUntilSpecified && t.GrantedUntil >= now)) &&
        t.Domains.Any(d => liuipValid(d.Definition)));
    }

    /// <summary>
    /// Gets all entities for the argument role.
    /// </summary>
    /// <param name="role">A role.</param>
    /// <returns>An <see cref="IEnumerable{T}"/> of entities as <see cref="string"/>.</returns>
    protected abstract IEnumerable<string> GetEntities(Option role);
  }
}
