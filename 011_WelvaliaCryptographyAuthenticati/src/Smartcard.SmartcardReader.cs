/*
 * Tracks one named reader. On construction and on each UpdateData call it reads the reader's state
 * flags and ATR through the invoker service. While a card is present it looks up the card name
 * from the ATR and asks the factory for an ISmartcard. UpdateState sets DriverInstalled to true,
 * and UpdateSmartcardName then overwrites it from whether a name was found. UpdateSmartcardName
 * must therefore run before UpdateSmartcard, because IsValidSmartcard reads that flag.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using SystemInterface.Attributes;
using Welvalia.Cryptography.Authentication.Smartcards.Exceptions;

namespace Welvalia.Cryptography.Authentication.Smartcards
{
    /// <inheritdoc />
    [GenerateFactory(typeof(ISmartcardReaderFactory))]
    public class SmartcardReader : ISmartcardReader
    {
        private readonly ISmartcardFactory smartcardFactory;
        private readonly ISmartcardInvokerService smartcardInvokerService;

        public SmartcardReader(
            string smartcardReaderName,
            ISmartcardInvokerService smartcardInvokerService,
            ISmartcardFactory smartcardFactory)
        {
            this.smartcardInvokerService = smartcardInvokerService;
            this.smartcardFactory = smartcardFactory;
            ReaderName = smartcardReaderName;
            State = new SmartcardState();
            // Runs after the fields are set because the factory receives this reader.
            UpdateData();
        }

        /// <inheritdoc />
        public string ReaderName { get; }

        public ISmartcard Smartcard { get; private set; }

        /// <inheritdoc />
        public string SmartcardName { get; private set; }

        /// <inheritdoc />
        public SmartcardState State { get; }

        /// <summary>
        /// Reflects the last name lookup: true only when a nonempty card name was found.
        /// </summary>
        private bool IsRecognizedSmartcard => State.DriverInstalled;

        private bool IsSmartcardPresent => State.EventStates.HasFlag(SCardStates.Values.SCARD_STATE_PRESENT);

        private bool IsValidSmartcard => IsSmartcardPresent && IsRecognizedSmartcard;

        /// <summary>
        ///     Updates smartcard data by reading its state and using its smartcard name when present.
        /// </summary>
        public void UpdateData()
        {
            UpdateState();

            // The name and the smartcard object are refreshed only while a card is present; after
            // removal SmartcardName and Smartcard are cleared.
            if (State.EventStates.HasFlag(SCardStates.Values.SCARD_STATE_PRESENT))
            {
                UpdateSmartcardName();
                UpdateSmartcard();
            }
            else
            {
                SmartcardName = null;
                Smartcard = null;
            }
        }

        private bool IsSmartcardDriverInstalled(string cardName)
        {
            return !string.IsNullOrEmpty(cardName);
        }

        private void UpdateSmartcard()
        {
            // always refresh, when pulled off reader and put on again to establish new context
            try
            {
                // A card that is present but has no known name gives null instead of calling the
                // factory.
                Smartcard = IsValidSmartcard ? smartcardFactory.Create(this) : null;
            }
            catch (SCardAcquireContextException e) // suppress smart card exceptions.
            {
                Smartcard = null;
                Trace.TraceInformation("SCardAcquireContextException catched on SmartcardReader.UpdateSmartcard: {0}", e.Message);
            }
        }

        private void UpdateSmartcardName()
        {
            SmartcardName = Encoding.ASCII.GetString(smartcardInvokerService.GetSmartCardName(State.RgbAtr));
            // Strips NUL padding, e.g. "Card\0\0" becomes "Card"; an unknown card leaves an empty
            // name.
            SmartcardName = SmartcardName.Replace("\0", string.Empty);
            State.DriverInstalled = IsSmartcardDriverInstalled(SmartcardName);
        }

        private void UpdateState()
        {
            var readerState = smartcardInvokerService.GetReaderState(ReaderName);

            // Reset on every pass; it keeps this value when no card is present, since the name
            // lookup is then skipped.
            State.DriverInstalled = true;
            State.CurrentStates = SCardStates.StateEnum((uint)readerState.dwCurrentState);
            State.EventStates = SCardStates.StateEnum((uint)readerState.dwEventState);
            State.RgbAtr = readerState.rgbAtr;
        }
    }
}
