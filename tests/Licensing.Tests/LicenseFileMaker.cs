/*
 * Builds a LicenseFile object graph in memory with Make and writes it out as signed XML with
 * WriteSigned. Tests use Make alone to import an object directly, or both to get a file on disk.
 */
namespace Licensing.Tests
{
    using System;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using SystemWrapper.IO;
    using Welvalia.Pams.License;
    using Welvalia.Pams.License.Services;

    /// <summary>
    /// Makes the licence file a new user can make: SCULi right "Read" in the domain sculi:1..10 for the certificate
    /// new-user.cer (its file owner; no separate licence owner), signed with a throw-away certificate (throwaway-signer.pfx), which is no vendor certificate.
    /// </summary>
    public static class LicenseFileMaker
    {
        public static LicenseFile Make(string userCertificatePath, DateTime grantedUntil)
        {
            var identity = new CertificateIdentity { LicenseCarrierCertificate = File.ReadAllBytes(userCertificatePath) };
            // Ids tie the parts together: option Id 1 is the one the product names through
            // OptionId 1.
            var owner = new User { Id = 1 };
            owner.Identities.Add(identity);
            var option = new Option { Id = 1, Name = "Reader" };
            option.SecuredEntities.Add("Read");
            // The grantedUntil value is used both as the licence end and as the file's
            // ExpirationDate, so a past date expires both.
            var license = new License { Product = new Product { Identifier = "SCULI", Name = "SCULi", OptionId = 1 }, GrantedFrom = new DateTime(2020, 1, 1), GrantedUntil = grantedUntil, GrantedUntilSpecified = true };
            // This domain decides which contexts match: sculi:5 does, sculi:50 does not.
            license.Domains.Add(new Domain { Name = "Machines 1 to 10", Definition = "sculi:1..10" });
            var application = new Application { Id = 1, Name = "SCULi" };
            application.Options.Add(option);
            application.Licenses.Add(license);
            var licenseFile = new LicenseFile { FileOwner = owner, CreationDate = new DateTime(2026, 1, 1), ExpirationDate = grantedUntil, ExpirationDateSpecified = true };
            licenseFile.Applications.Add(application);
            return licenseFile;
        }

        /// <summary>
        /// Writes the file as the client writes licence files and signs it (enveloped, exclusive canonicalization).
        /// </summary>
        public static void WriteSigned(LicenseFile licenseFile, string path, string signerPfxPath)
        {
            var document = new XmlDocument();
            using (var stream = new MemoryStreamWrap())
            {
                new XmlSerializationService().Serialize(stream, licenseFile, LicenseFile.LicenseServiceNamespace);
                // Rewinds to the start, without which Load would start reading at the end of the
                // serialized bytes.
                stream.Seek(0, SeekOrigin.Begin);
                document.Load(stream.StreamInstance);
            }

            // The pfx is opened with an empty password; the flags make its key exportable.
            var signer = new X509Certificate2(signerPfxPath, string.Empty, X509KeyStorageFlags.Exportable);
            var signedXml = new SignedXml(document) { SigningKey = signer.PrivateKey };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            // An empty Reference URI signs the whole document; the enveloped transform leaves the
            // Signature element out of the digest, so appending it later keeps the signature
            // valid.
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            var keyInfo = new KeyInfo();
            // Puts the signer's certificate into KeyInfo so a verifier can take it from the file;
            // any later change outside the Signature element breaks verification.
            keyInfo.AddClause(new KeyInfoX509Data(signer));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();
            // The Signature element is appended as the last child of the root, which is what the
            // unsigned-file test depends on when it cuts the text.
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            document.Save(path);
        }
    }
}
