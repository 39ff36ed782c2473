using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

#nullable enable

namespace Welvalia.Pams.License.Client.Exceptions
{
    /// <summary>
    /// The license file at license file path exist but the license file content seems corrupted.
    /// Please delete the license file from license file path.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class CorruptedLicenseFileStorageException : Exception
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public CorruptedLicenseFileStorageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor required by [Serializable]; message and inner exception
        /// travel through the base Exception serialization data.
        /// </summary>
        protected CorruptedLicenseFileStorageException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
