namespace Welvalia.Cryptography.Authentication.Smartcards.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents the invalid password exception.
    /// </summary>
    [Serializable]
    public class InvalidPasswordException : Exception
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidPasswordException" /> class.
        /// </summary>
        /// <param name="remaining">The remaining.</param>
        public InvalidPasswordException(uint remaining)
        {
            // This is the only constructor that sets RemainingRetries, so the other constructors
            // leave it null, and callers should read null as "retry count not known" rather than
            // zero. A value of 0 is distinct from null: it states that no attempts remain. In that
            // case the card may be blocked, which this library reports through
            // CardBlockedException.
            this.RemainingRetries = remaining;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidPasswordException"/> class.
        /// </summary>
        public InvalidPasswordException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidPasswordException"/> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the
        /// serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains
        /// contextual information about the source or destination.
        /// </param>
        protected InvalidPasswordException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the remaining retries.
        /// </summary>
        /// <value>
        /// The remaining retries.
        /// </value>
        public uint? RemainingRetries { get; }

        #endregion
    }
}
