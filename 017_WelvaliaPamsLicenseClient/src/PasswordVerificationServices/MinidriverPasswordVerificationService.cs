/*
 * Checks a smartcard PIN through a minidriver. The IsFor method decides whether this service
 * applies to a card. VerifyPassword then opens a minidriver for that card, authenticates the PIN
 * and disposes the driver.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using Welvalia.Cryptography.Authentication.Smartcards;
using PostSharp.Patterns.Contracts;

namespace Welvalia.Pams.License.Client.PasswordVerificationServices
{
    public class MinidriverPasswordVerificationService : IMinidriverPasswordVerificationService
    {
        private readonly IMiniDriverFactory miniDriverFactory;

        public MinidriverPasswordVerificationService([NotNull]IMiniDriverFactory miniDriverFactory)
        {
            this.miniDriverFactory = miniDriverFactory;
        }

        #pragma warning disable EX0008
        public bool IsFor(ISmartcard smartcard)
        {
            // Exact, case-sensitive comparison, so any other provider name, including a different
            // casing, returns false.
            return smartcard.ProviderName.Equals("Microsoft Base Smart Card Crypto Provider");
        }
        #pragma warning restore EX0008

        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global", Justification = "IDisposable will be simulated by PostSharp")]
        public void VerifyPassword([NotNull] SecureString password, [NotNull] ISmartcard smartcard)
        {
            // The using block disposes the minidriver as soon as AuthenticatePin returns or
            // throws.
            using (var miniDriver = this.miniDriverFactory.Create(smartcard))
                miniDriver.AuthenticatePin(password);
        }
    }
}
