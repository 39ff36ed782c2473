/*
 * Builds an authentication strategy for an alleged identity, chosen by one of the
 * SupportedAuthenticationStrategies values.
 */
using Welvalia.Pams.License.Client.NativeHelpers;

namespace Welvalia.Pams.License.Client.AuthenticationStrategies
{
    public interface IAuthenticationStrategyFactory
    {
        IAuthenticationStrategy Create(SupportedAuthenticationStrategies authenticationStrategyName, IdentityBase allegedIdentity);
    }
}
