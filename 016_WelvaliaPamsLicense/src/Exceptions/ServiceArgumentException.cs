/*
 * Serializable exception with three constructors: no message, a message, or state restored from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Exceptions
{
	[Serializable]
	public class ServiceArgumentException : Exception
	{

		#region constructor
		/// <summary>
		/// The message is left to the default that the base Exception class provides.
		/// </summary>
		public
 		ServiceArgumentException()
		{}

		public
 		ServiceArgumentException(string message)
			: base(message)
		{
		}

		protected
		ServiceArgumentException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion	
	}
}
