/*
 * Defines a serializable exception for a missing user, with empty, message and protected
 * serialization constructors; the last one restores the instance's state on deserialization.
 */
using System;
using Welvalia.Aspects.Aspect;

namespace Welvalia.Pams.License.Exceptions
{
    [Serializable]
    public class UserNotFoundException : Exception
    {
        public UserNotFoundException()
        {
        }

        public UserNotFoundException(string message) :
                        base(message)
        {
        }

        protected UserNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
                        base(info, context)
        {
        }
    }
}
