/*
 * Wraps a failure to save a license file, keeping the caller's message and the original exception
 * as its inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

#nullable enable

namespace Welvalia.Pams.License.Client.Exceptions
{
    /// <summary>
    /// Cannot save probably encrypted file.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class SavingMcomLicenseFileException : Exception
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public SavingMcomLicenseFileException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor required for a [Serializable] exception; it restores only
        /// the base Exception data, since the class adds no state.
        /// </summary>
        protected SavingMcomLicenseFileException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
            base(serializationInfo, streamingContext)
        {
        }
    }
}
