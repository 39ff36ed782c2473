namespace Welvalia.Cryptography.Authentication.Smartcards.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents the S card exception.
    /// </summary>
    [Serializable]
    public class SCardException : Exception
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SCardException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the exception and takes precedence over the message of the wrapped exception.</param>
        public SCardException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCardException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected SCardException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
