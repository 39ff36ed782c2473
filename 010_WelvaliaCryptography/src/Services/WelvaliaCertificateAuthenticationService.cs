using Welvalia.Aspects;
using Welvalia.Cryptography.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using SystemInterface.Security.Certificate;

namespace Welvalia.Cryptography.Services
{
    /// <summary>
    ///     Certificate authentication methods.
    /// </summary>
    public class WelvaliaCertificateAuthenticationService : IWelvaliaCertificateAuthenticationService
    {
        /// <summary>
        ///     The obfuscated embedded root CA certificate.
        /// </summary>
        [SecurityCritical]
        private static readonly byte[] WelvaliaRootCaCertificate = new byte[]
        {
            0
        };

        private static readonly byte[] WelvaliaRootCaCertificate2 = new byte[]
        {
            0
        };

        private readonly ICertificateChainProviderService certificateChainProviderService;

        /// <summary>
        ///     Initializes a new instance of the <see cref="WelvaliaCertificateAuthenticationService" /> class.
        /// </summary>
        /// <param name="certificateChainProviderService">The certificate chain provider service.</param>
        public WelvaliaCertificateAuthenticationService(ICertificateChainProviderService certificateChainProviderService)
        {
            this.certificateChainProviderService = certificateChainProviderService;
        }

        /// <summary>
        /// Determines whether the provided endCertificate is issued by a trusted Welvalia root ca.
        /// </summary>
        /// <param name="endCertificate">The end certificate.</param>
        /// <returns>
        ///   <c>true</c> if the given certificate is issued by a trusted Welvalia root ca; otherwise, <c>false</c>.
        /// </returns>
        [SecurityCritical]
        public bool IsCertificateIssuedByTrustedWelvaliaRootCACertificate(X509Certificate endCertificate)
        {
            // The provider expects an X509Certificate2, so the input is wrapped before the chain
            // is built.
            var certificate = new X509Certificate2(endCertificate);
            IEnumerable<X509Certificate> buildChainResult;
            try
            {
                buildChainResult = this.certificateChainProviderService.BuildTrustedChainFromEndCertificate(certificate);
            }
            catch (InvalidCertificateChainException)
            {
                // A chain that cannot be built counts as untrusted rather than an error for the
                // caller.
                return false;
            }

            // Only a certificate in the built chain with one of the two exact root subject strings
            // is considered. A matching subject alone is not enough, because the bytes are checked
            // next.
            var rootCert =
                buildChainResult.FirstOrDefault(c => c.Subject == "CN=WelvaliaRootCA, OU=ZEDV-ORG, O=Welvalia, C=DE" ||
                                                     c.Subject == "CN=WelvaliaRootCA2, O=Welvalia, C=DE");
            if (rootCert != null)
            {
                // The subject could be copied into any certificate, so the raw bytes must match
                // the stored copy.
                return IsCertificateMatchingEmbeddedWelvaliaRootCA(rootCert);
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is certificate official templated pme user] [the specified certificate].
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>
        ///   <c>true</c> if [is certificate official templated pme user] [the specified certificate]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCertificateOfficialTemplatedPmeUser(IX509Certificate certificate)
        {
            // 1.3.6.1.4.1.311.21.7 is the certificate template extension. Its formatted text must
            // contain one of the four approved template OIDs, and a certificate without that
            // extension returns false.
            return certificate.Extensions.Cast<X509Extension>().Where(@extension =>
                                                                          @extension.Oid.Value == "1.3.6.1.4.1.311.21.7"
                                                                          && (@extension.Format(false)
                                                                              .Contains(
                                                                                  "1.3.6.1.4.1.311.21.8.11425939.1711973.16140433.1584147.5266695.240.10813089.2865518")
                                                                              ||
                                                                              @extension.Format(false)
                                                                                  .Contains(
                                                                                      "1.3.6.1.4.1.311.21.8.11425939.1711973.16140433.1584147.5266695.240.9456275.8241525")
                                                                              ||
                                                                              @extension.Format(false).Contains(
                                                                                  "1.3.6.1.4.1.311.21.8.11425939.1711973.16140433.1584147.5266695.240.7465657.9748101")
                                                                              ||
                                                                              @extension.Format(false).Contains(
                                                                                  "1.3.6.1.4.1.311.21.8.11425939.1711973.16140433.1584147.5266695.240.10092364.6624695")))
                .Any();
        }

        /// <summary>
        /// Determines whether the specified certificate is a genuine pams certificate.
        /// </summary>
        /// <param name="alledgedPamsCertificate">The alleged pams certificate.</param>
        /// <returns>
        ///   <c>true</c> if [is pams certificate issued by the alledgedPamsCertificate] if it is a genuine pams certificate [otherwise, <c>false</c>.
        /// </returns>
        public bool IsPamsCertificate(X509Certificate alledgedPamsCertificate)
        {
            // Welvalia PAMS Server (only User name can be different)
            if (IsCertificateIssuedByTrustedWelvaliaRootCACertificate(alledgedPamsCertificate))
            {
                // The chain is checked first. Only then do these two exact subject strings
                // identify the server, and they differ only in the E= part. The comparison is an
                // exact, case-sensitive string match, so any change in field order or spacing
                // fails.
                return alledgedPamsCertificate.Subject ==
                       "E=pams-admin@company.example, CN=Welvalia PAMS Server, OU=Zentrale EDV-Organisation, O=Welvalia-IT Services GmbH, L=Sampletown, S=BW, C=DE"
                       ||
                       alledgedPamsCertificate.Subject ==
                       "E=pams-team@company.example, CN=Welvalia PAMS Server, OU=Zentrale EDV-Organisation, O=Welvalia-IT Services GmbH, L=Sampletown, S=BW, C=DE";
            }

            return false;
        }

        /// <summary>
        /// Test if the provided certificate matches the one embedded in this class.
        /// </summary>
        /// <param name="rootCert">The root certificate.</param>
        /// <returns>True if matches</returns>
        private static bool IsCertificateMatchingEmbeddedWelvaliaRootCA(X509Certificate rootCert)
        {
            // The expected bytes are chosen by subject, so each root is compared only against its
            // own stored copy. An unknown subject is rejected.
            switch (rootCert.Subject)
            {
                case "CN=WelvaliaRootCA, OU=ZEDV-ORG, O=Welvalia, C=DE":
                    return ObfuscateCertificate(rootCert.GetRawCertData()).SequenceEqual(WelvaliaRootCaCertificate);
                case "CN=WelvaliaRootCA2, O=Welvalia, C=DE":
                    return ObfuscateCertificate(rootCert.GetRawCertData()).SequenceEqual(WelvaliaRootCaCertificate2);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Obfuscate a certificate to allow store it without security risks.
        /// </summary>
        /// <param name="srcBytes">Input certificate.</param>
        /// <returns>
        /// Obfuscated certificate.
        /// </returns>
        private static IEnumerable<byte> ObfuscateCertificate(byte[] srcBytes)
        {
            // An empty input gives an empty result. The result always has the same length as the
            // input.
            var size = srcBytes.Length;
            var tempBytes = new byte[size];
            for (var index = 0; index < size; index++)
            {
                // Step one reverses the input. For bytes a b c d e this gives e d c b a.
                tempBytes[index] = srcBytes[size - index - 1];
            }

            var target = new byte[size];
            // Half the length, rounded down. The first loop takes one byte from each half in turn,
            // so 5 bytes give 2 pairs.
            var sizePartner = (int)Math.Truncate(size / 2.0);
            for (var index = 0; index < sizePartner; index++)
            {
                // Step two interleaves the two halves of the reversed bytes. With e d c b a it
                // fills e c d b, so the first half goes to even slots and the second half to odd
                // slots.
                target[index * 2] = tempBytes[index];
                target[(index * 2) + 1] = tempBytes[index + sizePartner];
            }

            // With an odd length, the pairs leave the last slot empty. It is filled from the end
            // of the reversed bytes, so a b c d e ends as e c d b a.
            if (size % 2 == 1)
            {
                target[sizePartner * 2] = tempBytes[size - 1];
            }

            return target;
        }
    }
}
