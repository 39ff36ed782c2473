/*
 * Declares asynchronous encoding and decoding of text, each returning the converted string.
 */
using System.Threading.Tasks;

namespace Crypto.Interfaces
{
	public interface ICryptoStringService
	{
		#region encode decode strings

		Task<string> Encode(string decryptedText);

		Task<string> Decode(string encryptedText);

		#endregion
	}
}
