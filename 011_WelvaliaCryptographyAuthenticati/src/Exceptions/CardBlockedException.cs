namespace Welvalia.Cryptography.Authentication.Smartcards.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents the card blocked exception.
    /// </summary>
    [Serializable]
    public class CardBlockedException : Exception
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CardBlockedException"/> class.
        /// </summary>
        public CardBlockedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CardBlockedException"/> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the
        /// serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains
        /// contextual information about the source or destination.
        /// </param>
        protected CardBlockedException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
