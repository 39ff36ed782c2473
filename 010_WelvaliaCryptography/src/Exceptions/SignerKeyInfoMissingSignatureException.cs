using System;
using System.Runtime.Serialization;
using Welvalia.Aspects;

namespace Welvalia.Cryptography.Exceptions
{
    /// <summary>
    /// Exception thrown if the KeyInfo that should contain the key to verify the XML signature is missing.
    /// </summary>
    [Serializable]
    public class SignerKeyInfoMissingSignatureException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignerKeyInfoMissingSignatureException"/> class.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        public SignerKeyInfoMissingSignatureException(
            [NullParameterCheckAspect] string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignerKeyInfoMissingSignatureException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected SignerKeyInfoMissingSignatureException(
            [NullParameterCheckAspect] SerializationInfo info,
            [NullParameterCheckAspect] StreamingContext context) : base(info, context)
        {
        }
    }
}
