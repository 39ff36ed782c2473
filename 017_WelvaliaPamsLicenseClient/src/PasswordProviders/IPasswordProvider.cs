/*
 * Supplies a password as a SecureString for an identity within a given smartcard authentication
 * context.
 */
using System.Security;
using Welvalia.Pams.License.Client.AuthenticationServices;

namespace Welvalia.Pams.License.Client.PasswordProviders
{
    public interface IPasswordProvider
    {
        SecureString RequestPassword(IdentityBase identityBase, SmartcardAuthenticationContext context);
    }
}
