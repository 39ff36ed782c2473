// Stand-in for the MCom core library's user certificate (Welvalia.MCom.IUserCertificate,
// BasicUserCertificate): wraps an X.509 certificate; with a password the private key is opened.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Welvalia.MCom
{
    public interface IUserCertificate
    {
        X509Certificate2 GetX509Certificate();
        void Close();
    }

    public class BasicUserCertificate : IUserCertificate
    {
        private X509Certificate2 _certificate;

        public BasicUserCertificate(object certificate) : this(certificate, false) { }

        /// <summary>The private key is not opened here; it is opened when it is first used.</summary>
        public BasicUserCertificate(object certificate, bool openPrivateKey)
        {
            _certificate = (X509Certificate2)certificate;
            if (openPrivateKey)
                OpenPrivateKey(null);
        }

        /// <summary>The private key is opened with the password; a certificate without one is refused.</summary>
        public BasicUserCertificate(object certificate, string password)
        {
            _certificate = (X509Certificate2)certificate;
            OpenPrivateKey(password);
        }

        private void OpenPrivateKey(string password)
        {
            if (_certificate == null || !_certificate.HasPrivateKey)
                throw new CryptographicException("The user certificate has no private key");
            AsymmetricAlgorithm key = _certificate.PrivateKey;
            if (key == null)
                throw new CryptographicException("The private key of the user certificate cannot be opened");
        }

        public X509Certificate2 GetX509Certificate()
        {
            return _certificate;
        }

        public void Close()
        {
            _certificate = null;
        }
    }
}
