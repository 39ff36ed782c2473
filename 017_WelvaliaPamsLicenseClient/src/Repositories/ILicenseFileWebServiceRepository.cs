namespace Welvalia.Pams.License.Client.Repositories
{
    /// <summary>
    /// Provides the authentic license file the license web service hands out for a license owner and an application.
    /// </summary>
    public interface ILicenseFileWebServiceRepository : ILicenseFileRepository<LicenseFileWebServiceIdentifier>
    {
    }
}
