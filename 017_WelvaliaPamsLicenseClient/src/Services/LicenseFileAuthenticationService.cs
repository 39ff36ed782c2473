/*
 * Decides whether a license file is genuine by checking its XML signature and then whether the
 * signing certificate passes IsPamsCertificate. The path overload opens the file and hands the
 * stream to the stream overload, which does all the work through the signature verification
 * service: parse the document, extract the signature, build the signed XML, verify it, then take
 * the signer's end certificate. Both checks must pass for a true result.
 */
using JetBrains.Annotations;
using Welvalia.Aspects;
using Welvalia.Cryptography.Services;
using Welvalia.Cryptography.SignatureVerification;
using Welvalia.Pams.License.Client.Contracts.Services;
using PostSharp.Patterns.Contracts;
using NotNullAttribute = PostSharp.Patterns.Contracts.NotNullAttribute;
using System.IO;
using SystemInterface.IO;

namespace Welvalia.Pams.License.Client.Services
{
    public class LicenseFileAuthenticationService : ILicenseFileAuthenticationService
    {
        private readonly IFile file;
        private readonly ISignatureVerificationService licenseFileSignatureVerificationService;
        private readonly IWelvaliaCertificateAuthenticationService welvaliaCertificateAuthenticationService;

        [EntryPoint]
        public LicenseFileAuthenticationService(
            [Required] IWelvaliaCertificateAuthenticationService welvaliaCertificateAuthenticationService,
            [Required] IFile file,
            [Required] ISignatureVerificationService licenseFileSignatureVerificationService)
        {
            this.welvaliaCertificateAuthenticationService = welvaliaCertificateAuthenticationService;
            this.file = file;
            this.licenseFileSignatureVerificationService = licenseFileSignatureVerificationService;
        }

        #region Methods

        [EntryPoint]
        public bool VerifyAuthenticity([NotNull] [Required] string licenseFilePath)
        {
            // FileMode.Open requires the file to exist; the stream is disposed when verification
            // returns or throws.
            using (var fs = file.Open(licenseFilePath, FileMode.Open))
            {
                return VerifyAuthenticity(fs);
            }
        }

        [EntryPoint]
        public bool VerifyAuthenticity([NotNull] [Required] IStream licenseFileStream)
        {
            // These three calls must run in this order: the signature is read from the parsed
            // document, and the signed XML is built from both.
            var licenseFileXmlDocument = licenseFileSignatureVerificationService.GetXmlDocumentFromStream(licenseFileStream);
            var xmlSignature = licenseFileSignatureVerificationService.GetXmlSignatureFromXmlDocument(licenseFileXmlDocument);
            var signedXml = licenseFileSignatureVerificationService.GetSignedXml(licenseFileXmlDocument, xmlSignature);

            var isSignatureMathematicallyCorrect = licenseFileSignatureVerificationService.Verify(signedXml);

            // Starts false so that a signature that fails verification never reaches the
            // certificate step; the certificate is then not even read.
            var isWelvaliaCertificate = false;
            if (isSignatureMathematicallyCorrect)
            {
                var signingCertificate = licenseFileSignatureVerificationService.GetSignerEndCertificate(signedXml);

                isWelvaliaCertificate = welvaliaCertificateAuthenticationService.IsPamsCertificate(signingCertificate);
            }

            // Both flags must be true; a mathematically correct signature from a certificate that
            // IsPamsCertificate rejects still returns false.
            return isSignatureMathematicallyCorrect && isWelvaliaCertificate;
        }

        #endregion
    }
}
