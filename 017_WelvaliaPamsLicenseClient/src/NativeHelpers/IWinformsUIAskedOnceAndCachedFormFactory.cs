/*
 * Creates an IWinformsUIAskedOnceAndCachedForm from a cached SecureString password and a smartcard
 * authentication context.
 */
using System.Security;
using Welvalia.Pams.License.Client.AuthenticationServices;

namespace Welvalia.Pams.License.Client.NativeHelpers
{
    public interface IWinformsUIAskedOnceAndCachedFormFactory
    {
        IWinformsUIAskedOnceAndCachedForm Create(SecureString cachedPassword, SmartcardAuthenticationContext context);
    }
}
