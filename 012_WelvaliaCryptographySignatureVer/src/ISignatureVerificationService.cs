/*
 * Contract for checking an XML signature: load a document from a stream, find its Signature
 * element, bind both into a SignedXml, then read the signer certificate or verify.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using SystemInterface.IO;

namespace Welvalia.Cryptography.SignatureVerification
{
	public interface ISignatureVerificationService
	{
		SignedXml GetSignedXml(XmlDocument signedXmlDocument, XmlElement signatureXml);
		X509Certificate GetSignerEndCertificate(SignedXml signedXmlRepresentingXmlToVerify);
		XmlDocument GetXmlDocumentFromStream(IStream signedXmlObjectToVerifyStream);
		XmlElement GetXmlSignatureFromXmlDocument(XmlDocument signedXmlDocumentToVerify);
		bool Verify(SignedXml signedXmlRepresentingXmlToVerify);
	}
}
