/*
 * Builds an X.509 chain from an end certificate with the platform chain engine and returns the
 * chain's certificates. If the build fails, it throws an exception whose message lists every
 * chain-level status and then each element's statuses. Revocation is not checked, and with NoFlag
 * no verification error is ignored. The failure path reads the same X509Chain that Build filled,
 * so it has to run after Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Welvalia.Cryptography.Exceptions;

namespace Welvalia.Cryptography.Services
{
    public class CertificateChainProviderService : ICertificateChainProviderService
    {
        public IEnumerable<X509Certificate> BuildTrustedChainFromEndCertificate(X509Certificate2 endCertificate)
        {
            // Any online retrieval the chain engine attempts is capped at one minute.
            var certificatesChainFromStore = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationMode = X509RevocationMode.NoCheck,
                    UrlRetrievalTimeout = new TimeSpan(0, 1, 0),
                    VerificationFlags = X509VerificationFlags.NoFlag
                }
            };

            if (!certificatesChainFromStore.Build(endCertificate))
            {
                throw BuildInvalidCertificateChainException(certificatesChainFromStore, endCertificate);
            }

            // The result is lazy and follows ChainElements order, from the end certificate first
            // up to the root.
            return certificatesChainFromStore.ChainElements.Cast<X509ChainElement>()
                .Select(x509Element =>
                {
                    return x509Element.Certificate;
                });
        }

        private InvalidCertificateChainException BuildInvalidCertificateChainException(X509Chain certificatesChainFromStore, X509Certificate2 endCertificate)
        {
            var chainStatues = GetStatus(certificatesChainFromStore);
            var stringBuilder = new StringBuilder();
            // Chain-level status lines always come before the per-element blocks in the message.
            if (chainStatues.Any())
            {
                foreach (var chainStatus in chainStatues)
                {
                    stringBuilder.AppendLine($"Chain status      = {chainStatus.Status}");
                    stringBuilder.AppendLine($"Chain status info = {chainStatus.StatusInformation}");
                }
            }

            foreach (X509ChainElement chainElement in certificatesChainFromStore.ChainElements)
            {
                var element = chainElement;
                var elementStatuses = GetElementStatus(certificatesChainFromStore, element.Certificate).ToList();
                // Elements with no status entries add no lines, so only failing certificates are
                // named by subject.
                if (elementStatuses.Any())
                {
                    stringBuilder.AppendLine($"Certificate {element.Certificate.Subject}");
                    foreach (var chainStatus in elementStatuses)
                    {
                        stringBuilder.AppendLine($"    Status      = {chainStatus.Status}");
                        stringBuilder.AppendLine($"    Status info = {chainStatus.StatusInformation}");
                    }
                }
            }

            return new InvalidCertificateChainException(stringBuilder.ToString());
        }

        private IEnumerable<X509ChainStatus> GetElementStatus(X509Chain certificatesChainFromStore, X509Certificate certificate)
        {
            var result = new List<X509ChainStatus>();
            // Matching compares the hex string of each certificate's raw encoded data, so it goes
            // by content and not by object reference.
            foreach (X509ChainElement element in certificatesChainFromStore.ChainElements.Cast<X509ChainElement>().
                Where(element => element.Certificate.GetRawCertDataString() == certificate.GetRawCertDataString()))
            {
                result.AddRange(element.ChainElementStatus);
            }

            return result;
        }

        private List<X509ChainStatus> GetStatus(X509Chain certificatesChainFromStore)
        {
            // The status array is copied into a list so the caller can test it with Any and then
            // enumerate it.
            return certificatesChainFromStore.ChainStatus.ToList();
        }
    }
}
