/*
 * Checks the XML signature of each file named on the command line, one file after another, using
 * one verification service and one certificate authentication service for all of them. For each
 * file the document is read, its signature element is found, and a signed-XML object is built from
 * both and verified. Only when the signature is valid is the signer's end certificate extracted,
 * its subject printed and the certificate checked by the authentication service. Results are
 * reported only on the console.
 */
using System;
using System.IO;
using System.Xml;
using SystemWrapper.IO;
using Welvalia.Cryptography.Exceptions;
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
            // With no file names the usage goes to standard error and the exit code is 2.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: SignatureVerification.exe FILE [FILE ...]");
                return 2;
            }

            var signatureVerificationService = new SignatureVerificationService();
            var certificateAuthenticationService = new WelvaliaCertificateAuthenticationService(new CertificateChainProviderService());
            foreach (var path in args)
            {
                // The using block closes the file even when the loop skips to the next file with
                // continue.
                using (var stream = new StreamWrap(File.OpenRead(path)))
                {
                    var document = signatureVerificationService.GetXmlDocumentFromStream(stream);
                    XmlElement signature;
                    try
                    {
                        // Only SignatureNotFoundException is caught here: its message is printed
                        // and the loop moves on to the next file.
                        signature = signatureVerificationService.GetXmlSignatureFromXmlDocument(document);
                    }
                    catch (SignatureNotFoundException e)
                    {
                        Console.WriteLine($"{path}: {e.Message}");
                        continue;
                    }
                    var signedXml = signatureVerificationService.GetSignedXml(document, signature);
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
