/*
 * Creates the form that asks for a password once and caches it, returning a new instance on each
 * call from the given password and context.
 */
using System.Security;
using Welvalia.Pams.License.Client.AuthenticationServices;

namespace Welvalia.Pams.License.Client.NativeHelpers
{
    public class WinformsUIAskedOnceAndCachedFormFactory : IWinformsUIAskedOnceAndCachedFormFactory
    {
        public IWinformsUIAskedOnceAndCachedForm Create(SecureString cachedPassword, SmartcardAuthenticationContext context)
        {
            return new WinformsUIAskedOnceAndCachedForm(cachedPassword, context);
        }
    }
}
