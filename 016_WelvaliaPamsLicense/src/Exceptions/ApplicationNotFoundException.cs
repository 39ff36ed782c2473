/*
 * Defines a serializable exception signalling that an application could not be found.
 */
using System;
using Welvalia.Aspects.Aspect;

namespace Welvalia.Pams.License.Exceptions
{
    [Serializable]
    public class ApplicationNotFoundException: Exception
    {
        public ApplicationNotFoundException()
        {
        }

        public ApplicationNotFoundException(string message) :
                        base(message)
        {
        }

        /// <summary>
        /// Runtime serialization calls this constructor to rebuild the exception and its message
        /// from SerializationInfo when an instance is deserialized.
        /// </summary>
        protected ApplicationNotFoundException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext) :
                        base(serializationInfo, streamingContext)
        {
        }
    }
}
