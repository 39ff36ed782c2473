/*
 * Exception thrown by SignatureVerificationService when a tag lookup finds no element; that
 * service catches it and rethrows it as SignatureNotFoundException.
 */
using System;
using System.Runtime.Serialization;
using Welvalia.Aspects;

namespace Welvalia.Cryptography.SignatureVerification.Exceptions
{
	[Serializable]
	public class TagNotFoundException : Exception
	{
		public TagNotFoundException()
		{
		}

		[NullParameterCheckAspect]
		public TagNotFoundException(string message) : base(message)
		{
		}

		[NullParameterCheckAspect]
		public TagNotFoundException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Needed so the exception can be rebuilt during deserialization.
		/// </summary>
		[NullParameterCheckAspect]
		protected TagNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
