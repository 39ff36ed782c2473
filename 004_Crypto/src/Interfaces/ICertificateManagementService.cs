using System.Threading.Tasks;
using Crypto.Model;

namespace Crypto.Interfaces
{
	/// <summary>
	/// Service for managing certificates, encryption, and verifying
	/// </summary>
	public interface ICertificateManagementService
	{
		#region signing

		/// <summary>
		/// Sign by providing reversable keys
		/// </summary>
		byte[] GetSignature(byte[] bytes, string sessionKey, string privateKey);

		/// <summary>
		/// Sign by providing reversable keys
		/// </summary>
		byte[] GetSignature(string content, string sessionKey, string privateKey);

		/// <summary>
		/// Sign by providing certificate
		/// </summary>
		byte[] GetSignature(string content, CustomCertificate certificate);

		/// <summary>
		/// Sign by providing certificate
		/// </summary>
		byte[] GetSignature(byte[] bytes, CustomCertificate certificate);

		/// <summary>
		/// Verifies the hash.
		/// </summary>
		/// <param name="dataToVerify">The data to verify.</param>
		/// <param name="signature">The signature.</param>
		/// <param name="sessionKey">The session key.</param>
		/// <param name="remotePublicKey">The remote public key.</param>
		bool VerifyCommandHash(string dataToVerify, byte[] signature, string sessionKey, string remotePublicKey);

		/// <summary>
		/// Verifies the hash.
		/// </summary>
		/// <param name="dataToVerify">The data to verify.</param>
		/// <param name="signature">The signature.</param>
		/// <param name="sessionKey">The session key.</param>
		/// <param name="remotePublicKey">The remote public key.</param>
		bool VerifyCommandHash(byte[] dataToVerify, byte[] signature, string sessionKey, string remotePublicKey);

		/// <summary>
		/// Verifies the hash.
		/// </summary>
		bool VerifyCommandHash(string dataToVerify, byte[] signature, CustomCertificate remoteCertificate);

		/// <summary>
		/// Verifies the hash.
		/// </summary>
		bool VerifyCommandHash(byte[] dataToVerify, byte[] signature, CustomCertificate remoteCertificate);

		#endregion

		#region encryption

		/// <summary>
		/// Decrypts the session key.
		/// </summary>
		/// <param name="encryptedSessionKey">The encrypted session key.</param>
		/// <param name="privateKey">The private key.</param>
		string DecryptSessionKey(string encryptedSessionKey, string privateKey);

		/// <summary>
		/// Decrypts the session key.
		/// </summary>
		string DecryptSessionKey(string encryptedSessionKey, CustomCertificate certificate);

		/// <summary>
		/// Encrypts the session key.
		/// </summary>
		/// <param name="sessionKey">The session key.</param>
		/// <param name="publicKey">The public key.</param>
		string EncryptSessionKey(string sessionKey, string publicKey);

		/// <summary>
		/// Encrypts the session key.
		/// </summary>
		string EncryptSessionKey(string sessionKey, CustomCertificate certificate);

		#endregion

		#region certificate management

		/// <summary>
		/// Takes a PFX blob in base64 and the password that protects it. The task completes with
		/// the imported certificate, which can then be passed to the signing, verifying and
		/// key-wrapping overloads.
		/// </summary>
		Task<CustomCertificate> ImportCertificateFromPfxAsync(string certificateBase64, string password);

		/// <summary>
		/// Gets the default certificate.
		/// </summary>
		CustomCertificate GetDefaultCertificate();

		/// <summary>
		/// Creates the certificate from der blob.
		/// </summary>
		/// <param name="certificateDerBase64">The certificate der base64.</param>
		CustomCertificate CreateCertificateFromDerBlob(string certificateDerBase64);

		/// <summary>
		/// Gets the md5 base64.
		/// </summary>
		/// <param name="source">The source.</param>
		string GetMd5Base64(string source);

		/// <summary>
		/// Gets the md5 digits.
		/// </summary>
		/// <param name="source">The source.</param>
		string GetMd5Digits(string source);

		#endregion
	}
}
