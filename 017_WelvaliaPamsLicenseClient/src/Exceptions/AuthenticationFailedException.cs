using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Welvalia.Pams.License.Client.AuthenticationServices;

#nullable enable

namespace Welvalia.Pams.License.Client.Exceptions
{
    /// <summary>
    /// The using execution was not authenticated.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class AuthenticationFailedException : Exception
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="reason"></param>
        public AuthenticationFailedException(NegativeResultReason reason) => Reason = reason;

        /// <summary>
        /// Needed so the exception can be rebuilt when deserialized across a serialization
        /// boundary. Reason is not written to or read from the serialization info, so it is lost on
        /// that path.
        /// </summary>
        protected AuthenticationFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
            base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// The reason why authentication failed.
        /// </summary>
        public NegativeResultReason Reason { get; }
    }
}
