/*
 * Pairs a settable name with a certificate blob that exports itself as base64.
 */
using Crypto.Interfaces;

namespace Crypto.Model
{
	public class CustomCertificate
	{
		public string Name { set; get; }
		public ICertificateBlob CertificateBlob { set; get; }
	}
}
