namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;

    /// <summary>
    /// Represents a class that handles the state of an <see cref="ISmartcard" /> instance.
    /// </summary>
    public class SmartcardState
    {
        #region Properties

        /// <summary>
        /// Gets or sets the current state values.
        /// </summary>
        /// <value>
        /// The current state values.
        /// </value>
        public SCardStates.Values CurrentStates { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the driver is installed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the driver is installed; otherwise, <c>false</c>.
        /// </value>
        public Boolean DriverInstalled { get; set; }

        /// <summary>
        /// Gets or sets the event state.
        /// </summary>
        /// <value>
        /// The event state.
        /// </value>
        public SCardStates.Values EventStates { get; set; }

        /// <summary>
        /// Gets or sets the rgb atr.
        /// </summary>
        /// <value>
        /// The RGB atr.
        /// </value>
        public Byte[] RgbAtr { get; set; }

        #endregion
    }
}
