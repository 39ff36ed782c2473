// ReSharper disable once CheckNamespace

namespace Welvalia.Pams.License.Client.AuthenticationServices
{
    /// <summary>
    /// A NegativeResultReason describes the reason why the authentication was a failure.
    /// </summary>
    public enum NegativeResultReason
    {
        /// <summary>
        /// The authentication result reason is undefied
        /// </summary>
        Undefined,

        /// <summary>
        /// The smartcard minidriver or the PAMS client couldn't verify the given smartcard certificate (PIN code).
        /// </summary>
        UserCancelled,

        /// <summary>
        /// The user has removed the smartcard during the process.
        /// </summary>
        SmartcardNoLongerPlugged,

        /// <summary>
        /// Another error.
        /// </summary>
        FatalError,

        /// <summary>
        /// The identity was refused access.
        /// </summary>
        AccessDenied,

        /// <summary>
        /// The identity could not be authenticated.
        /// </summary>
        AuthenticationFailed,
    }
}
