/*
 * Produces RSACryptoServiceProvider objects for private and public keys, either by opening a named
 * key container through CspParameters or by casting the key object that a certificate exposes.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Welvalia.Contracts.Attribute;
using Welvalia.Pams.License.Factories.Contracts;
using Welvalia.Aspects.Aspect;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Factories
{
    /// <summary>
    ///     Class that encapsulates the instantiating of RSACryptoServiceProvider objects.
    /// </summary>
    [RegisterAsPerCall(typeof(IRsaCryptoServiceProviderFactory))]
    public class RsaCryptoServiceProviderFactory: IRsaCryptoServiceProviderFactory
    {
        public RSACryptoServiceProvider CreatePrivate(string providerName, string containerName)
        {
            return new RSACryptoServiceProvider(new CspParameters(1, providerName, containerName));
        }

        public RSACryptoServiceProvider CreatePrivate(IX509Certificate privateCertificate)
        {
            // A null private key is returned as null, while a key of any type other than
            // RSACryptoServiceProvider makes this cast throw InvalidCastException.
            return (RSACryptoServiceProvider) privateCertificate.PrivateKey;
        }

        public RSACryptoServiceProvider CreatePublic(X509Certificate2 publicCertificate)
        {
            // The same cast rule applies to public keys: a key object of another RSA or non-RSA
            // type throws InvalidCastException instead of returning a provider.
            return (RSACryptoServiceProvider) publicCertificate.PublicKey.Key;
        }

        public RSACryptoServiceProvider CreatePublic(IX509Certificate publicCertificate)
        {
            return (RSACryptoServiceProvider) publicCertificate.PublicKey.Key;
        }
    }
}
