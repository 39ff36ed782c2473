using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Welvalia.Aspects;

namespace Welvalia.Cryptography.Exceptions
{
    /// <summary>
    /// Exception thrown if the certificate chain couldn't be verified successfully using the underlying .NET function.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class InvalidCertificateChainException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCertificateChainException"/> class.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        public InvalidCertificateChainException(
            [NullParameterCheckAspect] string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCertificateChainException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected InvalidCertificateChainException(
            [NullParameterCheckAspect] SerializationInfo info,
            [NullParameterCheckAspect] StreamingContext context) : base(info, context)
        {
        }
    }
}
