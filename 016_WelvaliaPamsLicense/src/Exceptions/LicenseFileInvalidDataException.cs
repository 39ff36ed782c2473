/*
 * Serializable exception that holds only a message given by the caller, with no extra fields.
 */
using System;
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Exceptions
{
	[Serializable]
	public class LicenseFileInvalidDataException : Exception
	{
		#region constructor	
		public
		LicenseFileInvalidDataException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Rebuilds the exception's base state from SerializationInfo during deserialization.
		/// </summary>
		protected
		LicenseFileInvalidDataException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}
		#endregion	
	}
}
