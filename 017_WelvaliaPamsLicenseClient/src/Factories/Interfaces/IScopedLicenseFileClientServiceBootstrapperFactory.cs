/*
 * Creates a bootstrapper scoped to an application name and an application path array, linked to an
 * internal parent bootstrapper.
 */
namespace Welvalia.Pams.License.Client.Factories.Interfaces
{
    /// <summary>
    /// Used to instantiate Scoped Bootstrapper.
    /// </summary>
    public interface IScopedLicenseFileClientServiceBootstrapperFactory
    {
        ILicenseFileClientServiceBootstrapper Create(string applicationName, string[] currentApplication, ILicenseFileClientServiceBootstrapperInternal parent);
    }
}
