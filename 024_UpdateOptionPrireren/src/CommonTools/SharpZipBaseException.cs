/*
 * Defines a serializable exception derived from ApplicationException. Each of its four
 * constructors passes straight to the base class, including the protected one used during
 * deserialization.
 */
namespace UpdateOptionPrireren.CommonTools
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SharpZipBaseException : ApplicationException
    {
        protected SharpZipBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public SharpZipBaseException()
        {
        }

        public SharpZipBaseException(string message)
            : base(message)
        {
        }

        public SharpZipBaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
