namespace Welvalia.Cryptography.Authentication.Smartcards.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents the SCard acquire context exception.
    /// </summary>
    [Serializable]
    public class SCardAcquireContextException : SCardException
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SCardAcquireContextException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the exception and takes precedence over the message of the wrapped exception.</param>
        public SCardAcquireContextException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCardAcquireContextException"/> class.
        /// </summary>
        /// <param name="serializationInfo">The serialization info.</param>
        /// <param name="streamingContext">The streaming context.</param>
        protected SCardAcquireContextException([NotNull] SerializationInfo serializationInfo,
                                               StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        #endregion
    }
}
