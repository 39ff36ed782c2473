using System;
using System.IO;
using SystemWrapper.IO;
using Welvalia.Cryptography.Services;
using Welvalia.Cryptography.SignatureVerification;

namespace SignatureVerification
{
    /// <summary>
    /// Verifies signed XML files: SignatureVerification.exe FILE [FILE ...]
    /// The steps are the ones the licence client takes to authenticate a licence file.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: SignatureVerification.exe FILE [FILE ...]");
                return 2;
            }

            var signatureVerificationService = new SignatureVerificationService();
            var certificateAuthenticationService = new WelvaliaCertificateAuthenticationService(new CertificateChainProviderService());
            foreach (var path in args)
            {
                using (var stream = new StreamWrap(File.OpenRead(path)))
                {
                    var document = signatureVerificationService.GetXmlDocumentFromStream(stream);
                    var signedXml = signatureVerificationService.GetSignedXml(document, signatureVerificationService.GetXmlSignatureFromXmlDocument(document));
                    var isSignatureValid = signatureVerificationService.Verify(signedXml);
                    Console.WriteLine($"{path}: signature {(isSignatureValid ? "valid" : "INVALID")}");
                    if (isSignatureValid)
                    {
                        var signer = signatureVerificationService.GetSignerEndCertificate(signedXml);
                        Console.WriteLine($"  signer: {signer.Subject}");
                        Console.WriteLine($"  genuine PAMS certificate: {certificateAuthenticationService.IsPamsCertificate(signer)}");
                    }
                }
            }

            return 0;
        }
    }
}
