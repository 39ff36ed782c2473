/*
 * Exception signalling that a mapping with the same name already exists; it carries no message and
 * no inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Client.Exceptions
{
    /// <summary>
    /// Mapping of same name already exists.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class MappingAlreadyExistingException : Exception
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public MappingAlreadyExistingException()
        {
        }

        /// <summary>
        /// Deserialization constructor that restores only the base Exception state, because the
        /// class adds no fields.
        /// </summary>
        protected MappingAlreadyExistingException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
            base(serializationInfo, streamingContext)
        {
        }
    }
}
