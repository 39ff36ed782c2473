/*
 * Loads a signed XML document from a stream with external resolution off, finds its first
 * Signature element and binds it to a SignedXml over that document. Callers then use that
 * SignedXml to read the signer's certificate and to check the signature.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Welvalia.Aspects;
using Welvalia.Cryptography.Exceptions;
using Welvalia.Cryptography.SignatureVerification.Exceptions;
using SystemInterface.IO;

namespace Welvalia.Cryptography.SignatureVerification
{
	public class SignatureVerificationService: ISignatureVerificationService
	{
		[NullParameterCheckAspect]
		public SignedXml GetSignedXml(XmlDocument signedXmlDocument, XmlElement signatureXml)
		{
			// The signature's references are resolved and digested against this document.
			var signedXml = new SignedXml(signedXmlDocument);

			signedXml.LoadXml(signatureXml);

			return signedXml;
		}

		[NullParameterCheckAspect]
		public X509Certificate GetSignerEndCertificate(SignedXml signedXmlRepresentingXmlToVerify)
		{
			// Treats the first KeyInfo clause as X509 data and takes only its first certificate,
			// so any further certificates are ignored.
			var x509Certificate = signedXmlRepresentingXmlToVerify.Signature.KeyInfo.Cast<KeyInfoX509Data>().First().Certificates.Cast<X509Certificate>().FirstOrDefault();

			if (x509Certificate == null)
				throw new SignerKeyInfoMissingSignatureException("License file does not contain the certificates that signed it");

			return x509Certificate;
		}

		[NullParameterCheckAspect]
		public XmlDocument GetXmlDocumentFromStream(IStream signedXmlObjectToVerifyStream)
		{
			// A null resolver stops the loader from fetching external DTDs or entities.
			var xmlDocument = new XmlDocument {PreserveWhitespace = false, XmlResolver = null};

			xmlDocument.Load(signedXmlObjectToVerifyStream.StreamInstance);

			return xmlDocument;
		}

		[NullParameterCheckAspect]
		public XmlElement GetXmlElementFromXmlDocument(XmlDocument signedXmlDocumentToVerify, string tagName)
		{
			// Matches by qualified name, so a prefixed element such as ds:Signature is not found
			// by "Signature".
			var xmlDocumentElements = signedXmlDocumentToVerify.GetElementsByTagName(tagName);

			if (xmlDocumentElements.Count == 0)
				throw new TagNotFoundException();

			return (XmlElement) xmlDocumentElements[0];
		}

		[NullParameterCheckAspect]
		public XmlElement GetXmlSignatureFromXmlDocument(XmlDocument signedXmlDocumentToVerify)
		{
			var xmlNamespaceManager = new XmlNamespaceManager(signedXmlDocumentToVerify.NameTable);

			if (!xmlNamespaceManager.HasNamespace("xmldsig"))
			{
				xmlNamespaceManager.AddNamespace("xmldsig", "http://www.w3.org/2000/09/xmldsig#");
			}

			XmlElement result;

			// A missing tag is rethrown as the signature-specific exception.
			try
			{
				result = GetXmlElementFromXmlDocument(signedXmlDocumentToVerify, "Signature");
			}
			catch (TagNotFoundException)
			{
				throw new SignatureNotFoundException("License File does not contain a \"signature\" tag");
			}

			return result;
		}

		[NullParameterCheckAspect]
		public bool Verify(SignedXml signedXmlRepresentingXmlToVerify)
		{
			// Checks the signature with the key taken from KeyInfo; certificate trust is not
			// checked here.
			return signedXmlRepresentingXmlToVerify.CheckSignature();
		}
	}
}
