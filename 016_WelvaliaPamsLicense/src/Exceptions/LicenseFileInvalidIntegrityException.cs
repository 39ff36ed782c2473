/*
 * Defines a serializable exception for a license file that fails its integrity check; public code
 * can only create it with a message, and a protected constructor restores it during
 * deserialization.
 */
using System;
using Welvalia.Aspects.Aspect;

namespace Welvalia.Pams.License.Exceptions
{
    [Serializable]
    public class LicenseFileInvalidIntegrityException: Exception
    {
        public LicenseFileInvalidIntegrityException(string message)
            : base(message)
        {
        }

        protected LicenseFileInvalidIntegrityException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
