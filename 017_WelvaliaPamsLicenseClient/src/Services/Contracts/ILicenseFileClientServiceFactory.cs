/*
 * Creates a license file client service for a file owner identity, an application name and the
 * desired authentication strategy.
 */
using Welvalia.Pams.License.Client.NativeHelpers;

namespace Welvalia.Pams.License.Client.Services.Contracts
{
    public interface ILicenseFileClientServiceFactory
    {
        ILicenseFileClientService Create(IdentityBase fileOwner, SupportedAuthenticationStrategies desiredAuthenticationStrategy, string applicationName);
    }
}
