using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Welvalia.Pams.License.Client.Exceptions
{
    /// <summary>
    /// An <see cref="Exception"/> that occurs if a file could not be read.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class CannotReadFileException : Exception
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="exception"></param>
        public CannotReadFileException(Exception exception) : base(exception.Message, exception)
        {
        }

        /// <summary>
        /// Deserialization constructor; the wrapped exception's message and the exception itself
        /// come back via the base class data.
        /// </summary>
        protected CannotReadFileException(SerializationInfo serializationInfo, StreamingContext streamingContext) :
            base(serializationInfo, streamingContext)
        {
        }
    }
}
