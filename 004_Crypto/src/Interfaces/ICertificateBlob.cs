namespace Crypto.Interfaces
{
	/// <summary>
	/// Holds certificate data behind one method, so callers can read it only as base64 text.
	/// </summary>
	public interface ICertificateBlob
	{
		/// <summary>
		/// Gets certificate string in base64.
		/// </summary>
		/// <returns>Certificate in base64</returns>
		string ExportToBase64();
	}
}
