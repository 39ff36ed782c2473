/*
 * Defines a serializable exception for a license file that was not authenticated; callers must
 * supply a message, and the protected constructor lets serialization restore the instance.
 */
using System;
using Welvalia.Aspects.Aspect;

namespace Welvalia.Pams.License.Exceptions
{
    [Serializable]
    public class LicenseFileNotAuthenticatedException: Exception
    {
        public LicenseFileNotAuthenticatedException(string message)
                        : base(message)
        {
        }

        protected LicenseFileNotAuthenticatedException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
