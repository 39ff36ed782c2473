/*
 * Creates a license file client bootstrapper for an application and working directory, using the
 * chosen authentication strategy.
 */
using JetBrains.Annotations;
using Welvalia.Contracts.UserInterface;
using Welvalia.Pams.License.Client.NativeHelpers;
using Welvalia.Pams.License.Client.PasswordProviders;

namespace Welvalia.Pams.License.Client
{
    /// <summary>
    /// Instantiates a new ILicenseFileClientServiceBootstrapper.
    /// </summary>
    public interface ILicenseFileClientServiceBootstrapperFactory
    {
        /// <summary>
        /// The notification service and password provider are optional; both default to null when
        /// omitted, and the password provider is annotated as allowed to be null.
        /// </summary>
        ILicenseFileClientServiceBootstrapper Create(string applicationName, string workingDirectory, SupportedAuthenticationStrategies desiredAuthenticationStrategy, IUserNotificationService userNotificationService = null, [CanBeNull] IPasswordProvider passwordProvider = null);
    }
}
