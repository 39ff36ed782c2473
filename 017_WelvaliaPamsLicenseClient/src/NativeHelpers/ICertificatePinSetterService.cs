/*
 * Sets a PIN, held as a SecureString, on the private key of an X509 certificate.
 */
using System.Security;
using System.Security.Cryptography.X509Certificates;
using JetBrains.Annotations;

namespace Welvalia.Pams.License.Client.NativeHelpers
{
    public interface ICertificatePinSetterService
    {
        void SetPrivateKeyPin(X509Certificate2 certificate, SecureString pin);
    }
}
