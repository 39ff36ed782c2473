namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Contains the windows smartcard error codes.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Uses original error code name.")]
    [SuppressMessage("Naming", "CA1707:Identifiers should not contain underscores", Justification = "Uses original error code name.")]
    public static class WindowsSmartCardAuthenticationErrorCode
    {
        #region Public Properties

        /// <summary>
        /// The call succeeded.
        /// </summary>
        public const uint SCARD_S_SUCCESS = 0x00000000;

        /// <summary>
        /// The card is blocked.
        /// </summary>
        public const uint SCARD_W_CHV_BLOCKED = 0x8010006C;

        /// <summary>
        /// The PIN is incorrect.
        /// </summary>
        public static uint SCARD_W_WRONG_CHV { get; } = 0x8010006B;

        #endregion
    }
}
