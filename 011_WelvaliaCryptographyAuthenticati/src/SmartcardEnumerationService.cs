namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using Welvalia.Cryptography.Authentication.Smartcards.Exceptions;

    /// <summary>
    /// Service that handles all plugged smartcards.
    /// </summary>
    public class SmartcardEnumerationService : ISmartcardEnumerationService
    {
        /// <summary>
        /// Imported instance of <see cref="ISmartcardInvokerService"/>.
        /// </summary>
        private readonly ISmartcardInvokerService smartcardInvokerService;

        /// <summary>
        /// Imported instance of <see cref="ISmartcardReaderFactory"/> to create instances of <see cref="ISmartcardReader"/>.
        /// </summary>
        private readonly ISmartcardReaderFactory smartcardReaderFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartcardEnumerationService"/> class.
        /// </summary>
        /// <param name="smartcardInvokerService">Imported instance of <see cref="ISmartcardInvokerService"/>.</param>
        /// <param name="smartcardReaderFactory">Imported instance of <see cref="ISmartcardReaderFactory"/>.</param>
        public SmartcardEnumerationService(ISmartcardInvokerService smartcardInvokerService, ISmartcardReaderFactory smartcardReaderFactory)
        {
            this.smartcardInvokerService = smartcardInvokerService;
            this.smartcardReaderFactory = smartcardReaderFactory;
        }

        /// <summary>
        /// Fetches certificates for all plugged <see cref="Smartcard"/>.
        /// </summary>
        /// <returns>Enumerable of certificates of plugged smartcards.</returns>
        public IEnumerable<SmartcardCertificate> GetCertificatesForPluggedSmartcards()
        {
            // Readers with no card inserted are filtered out before their certificates are read.
            // The query is lazy, so the readers are enumerated again each time the result is
            // iterated.
            return
                this.GetSmartcardReaders()
                    .Where(smartcardReader => smartcardReader.Smartcard != null)
                    .SelectMany(smartcardReader => smartcardReader.Smartcard.GetCertificates());
        }

        /// <summary>
        /// Fetches all <see cref="SmartcardReader"/>s on device.
        /// </summary>
        /// <returns>Enumerable of <see cref="SmartcardReader"/>s on device.</returns>
        public IEnumerable<ISmartcardReader> GetSmartcardReaders()
        {
            // This is an iterator, so readers are listed and created only as the caller
            // enumerates, and again on each new enumeration.
            var readersStrings = this.GetReadersNames();
            foreach (var readerString in readersStrings)
            {
                ISmartcardReader smartcardReader;
                try
                {
                    // Creating a reader can throw SCardException, for example when its card has
                    // just been removed. That reader is logged and skipped so the other readers
                    // are still returned.
                    smartcardReader = this.smartcardReaderFactory.Create(readerString);
                }
                catch (SCardException ex)
                {
                    Trace.WriteLine("SmartCardReader is in a faulted state, SmartCard not plugged in anymore", ex.Message);
                    continue;
                }

                yield return smartcardReader;
            }
        }

        private IEnumerable<string> GetReadersNames()
        {
            // The invoker returns all reader names in one string separated by null characters.
            // Empty entries, including those from the trailing terminators, are removed, so an
            // empty string gives no readers.
            return this.smartcardInvokerService.GetReadersNames().Split(new[] 
            { 
                '\0' 
            }, 
            StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
