/*
 * Defines a serializable exception for the case where no rights are granted, constructible empty
 * or with a message.
 */
using System;
using Welvalia.Aspects.Aspect;

namespace Welvalia.Pams.License.Exceptions
{
    [Serializable]
    public class NoRightsGrantedException : Exception
    {
        public NoRightsGrantedException() { }

        public NoRightsGrantedException(string message)
                        : base(message)
        {
        }

        /// <summary>
        /// Runtime serialization uses this constructor to restore the exception from stored data.
        /// </summary>
        protected NoRightsGrantedException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
