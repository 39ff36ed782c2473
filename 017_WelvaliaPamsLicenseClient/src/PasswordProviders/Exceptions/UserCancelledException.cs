/*
 * Exception signalling that the user cancelled a password prompt, with a protected constructor so
 * it can be rebuilt from serialized data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Client.PasswordProviders.Exceptions
{
    [Serializable, ExcludeFromCodeCoverage]
    public class UserCancelledException : Exception
    {
        public UserCancelledException()
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, so it can cross serialization boundaries.
        /// </summary>
        protected UserCancelledException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
