/*
 * Serializable exception that holds only a message given by the caller, with no inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Exceptions
{
	[Serializable]
	public class NoMatchingLicenseFileException : Exception
	{

		#region constructor	

		public
		NoMatchingLicenseFileException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Restores the message and base state when a serialized instance is read back.
		/// </summary>
		protected
		NoMatchingLicenseFileException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}
		#endregion	
	}
}
