/*
 * Defines a serializable exception for failures that occur while processing a license file.
 */
using System;
using Welvalia.Aspects.Aspect;

namespace Welvalia.Pams.License.Exceptions
{
    [Serializable]
    public class ProcessLicenseFileException: Exception
    {
        public ProcessLicenseFileException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the original exception as InnerException, so the underlying cause and its stack
        /// trace stay available to whoever catches this one.
        /// </summary>
        public ProcessLicenseFileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProcessLicenseFileException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
