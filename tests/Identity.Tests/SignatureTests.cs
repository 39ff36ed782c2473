/*
 * Checks SignatureVerificationService against licence fixtures copied to the output folder. The
 * Verify helper goes the same way every time: load the XML, find its Signature element, build a
 * SignedXml from the two, take the signer's end certificate and check the signature. It does this
 * for an intact file and for a tampered one. The intact file verifies, yet its signer is not
 * accepted as a vendor certificate.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using SystemWrapper.IO;
using Welvalia.Cryptography.Exceptions;
using Welvalia.Cryptography.Services;
using Welvalia.Cryptography.SignatureVerification;
using Xunit;

public class SignatureTests
{
    private readonly SignatureVerificationService service = new SignatureVerificationService();

    private bool Verify(string file, out X509Certificate signer)
    {
        using (var stream = new StreamWrap(File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file))))
        {
            var document = this.service.GetXmlDocumentFromStream(stream);
            var signedXml = this.service.GetSignedXml(document, this.service.GetXmlSignatureFromXmlDocument(document));
            // The signer is taken before the signature is checked, so the out value is set even
            // when verification fails.
            signer = this.service.GetSignerEndCertificate(signedXml);
            return this.service.Verify(signedXml);
        }
    }

    [Fact]
    public void IntactFileVerifiesButItsSignerIsNotGenuine()
    {
        Assert.True(this.Verify("signed-license.xml", out var signer));
        Assert.Contains("Throwaway Test Signer", signer.Subject);
        // A valid signature alone is not enough: IsPamsCertificate still rejects the throw-away
        // signer.
        Assert.False(new WelvaliaCertificateAuthenticationService(new CertificateChainProviderService()).IsPamsCertificate(signer));
    }

    [Fact]
    public void TamperedFileFailsVerification()
    {
        Assert.False(this.Verify("tampered-license.xml", out _));
    }

    [Fact]
    public void FileWithoutSignatureIsReported()
    {
        var document = new System.Xml.XmlDocument();
        document.LoadXml("<License><Owner>Jane Doe</Owner></License>");
        // A document with no Signature element throws as soon as the signature is looked up.
        Assert.Throws<SignatureNotFoundException>(() => this.service.GetXmlSignatureFromXmlDocument(document));
    }

    [Fact]
    public void UntrustedChainIsReportedWithItsStatus()
    {
        this.Verify("signed-license.xml", out var signer);
        // ToList runs the whole enumeration inside the lambda, so an exception thrown while the
        // chain is enumerated is still caught by Assert.Throws.
        var exception = Assert.Throws<InvalidCertificateChainException>(() => new CertificateChainProviderService().BuildTrustedChainFromEndCertificate(new X509Certificate2(signer)).ToList());
        Assert.Contains("Status", exception.Message);
    }
}
