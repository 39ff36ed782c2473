/*
 * Builds a rights provider from a license file, an authentication strategy, an application name
 * and a secured entities reader.
 */
using Welvalia.Pams.License.Client.AuthenticationStrategies;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface IRightsProviderFactory
    {
        IRightsProvider Create(ILicenseFile licenseFile, IAuthenticationStrategy authenticationStrategy, string applicationName, ISecuredEntitiesReaderService securedEntitiesReaderService);
    }
}
