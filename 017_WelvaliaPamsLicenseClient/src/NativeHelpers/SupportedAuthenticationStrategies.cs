namespace Welvalia.Pams.License.Client.NativeHelpers
{
    /// <summary>
    /// List of supported authentication strategies. Used for instantiating the appropriate service through
    /// the <see cref="SmartcardAuthenticationServiceFactory"/>.
    /// </summary>
    public enum SupportedAuthenticationStrategies
    {
        /// <summary>
        /// Prompts for credentials on every operation that needs the private key.
        /// </summary>
        AuthenticateEachTime,
        /// <summary>
        /// Prompts once and reuses the cached PIN; the bootstrapper requires a consistent
        /// IPasswordProvider for this strategy.
        /// </summary>
        AuthenticateOnce,
    }
}
