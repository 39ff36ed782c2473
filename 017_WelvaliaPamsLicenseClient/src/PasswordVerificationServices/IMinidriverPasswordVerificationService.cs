/*
 * IsFor reports whether this service handles a given smartcard; VerifyPassword checks a
 * SecureString password against that smartcard.
 */
using System.Security;
using Welvalia.Cryptography.Authentication.Smartcards;

namespace Welvalia.Pams.License.Client.PasswordVerificationServices
{
    public interface IMinidriverPasswordVerificationService
    {
        bool IsFor(ISmartcard smartcard);

        void VerifyPassword(SecureString password, ISmartcard smartcard);
    }
}
