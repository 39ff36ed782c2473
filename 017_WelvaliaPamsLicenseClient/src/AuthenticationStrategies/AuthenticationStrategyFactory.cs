using System;
using Welvalia.Pams.License.Client.AuthenticationServices;
using Welvalia.Pams.License.Client.NativeHelpers;

namespace Welvalia.Pams.License.Client.AuthenticationStrategies
{
    /// <summary>
    /// A factory for <seealso cref="IAuthenticationStrategy"/> instances.
    /// </summary>
    public class AuthenticationStrategyFactory : IAuthenticationStrategyFactory
    {
        /// <summary>
        /// Shared by every strategy this factory creates.
        /// </summary>
        private readonly IAuthenticationService authenticationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationStrategyFactory"/> class.
        /// </summary>
        /// <param name="authenticationService">The authentication service used to decrypt the symmetric key.</param>
        public AuthenticationStrategyFactory(IAuthenticationService authenticationService)
        {
            this.authenticationService = authenticationService;
        }

        /// <summary>
        /// Creates an authentication strategy with the specified name.
        /// </summary>
        /// <param name="authenticationStrategyName">The name of the authentication strategy to return.</param>
        /// <param name="allegedIdentity">The identity to authenicate with.</param>
        /// <returns>The autehntication startegy instance.</returns>
        public IAuthenticationStrategy Create(SupportedAuthenticationStrategies authenticationStrategyName, IdentityBase allegedIdentity)
        {
            // Each call returns a new instance, so strategies created by the same factory never
            // share certificate state.
            switch (authenticationStrategyName)
            {
                case SupportedAuthenticationStrategies.AuthenticateEachTime:
                    // Authenticates again on every certificate or key request.
                    return new AuthenticateEachTimeAuthenticationStrategy(this.authenticationService, allegedIdentity);
                case SupportedAuthenticationStrategies.AuthenticateOnce:
                    return new AuthenticateOnceAuthenticationStrategy(this.authenticationService, allegedIdentity);
                default:
                    // Any enum value without a case here, including values cast from unlisted
                    // integers, throws NotSupportedException rather than falling back to a default
                    // strategy.
                    throw new NotSupportedException($"The specified authentication strategy ({authenticationStrategyName}) is not supported.");
            }
        }
    }
}
