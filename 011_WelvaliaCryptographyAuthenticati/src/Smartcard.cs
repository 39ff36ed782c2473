namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using SystemInterface.Attributes;
    using SystemInterface.Security.Certificate;

    /// <summary>
    /// <see cref="IReader"/> that runs on a smartcard.
    /// </summary>
    [GenerateFactory(typeof(ISmartcardFactory))]
    public class Smartcard : ISmartcard
    {
        /// <summary>
        /// Cryptographic algorithms container.
        /// </summary>
        private readonly IEnumerable<SmartcardAlgorithm> algorithms;

        /// <summary>
        /// Cryptographic certificates container (e.g. machine certificate, PACE certificate, etc.).
        /// </summary>
        private readonly IDictionary<string, SmartcardCertificate> certificateContainers;

        /// <summary>
        /// Object that imports <see cref="ISmartcardInvokerService"/>.
        /// </summary>
        private readonly ISmartcardInvokerService smartcardInvokerService;

        /// <summary>
        /// Initializes a new instance of the <see cref="Smartcard"/> class.
        /// </summary>
        /// <param name="reader"><see cref="ISmartcardReader"/> whose <see cref="Smartcard"/> is instantiated.</param>
        /// <param name="smartCardInvokerService"><see cref="ISmartcardInvokerService"/> to interact with the <see cref="Smartcard"/>.</param>
        public Smartcard(ISmartcardReader reader, ISmartcardInvokerService smartCardInvokerService)
        {
            // The constructor does all the card I/O up front: it reads the provider name,
            // algorithms and certificates once, so the getters later return cached data.
            this.SmartcardReader = reader;
            this.smartcardInvokerService = smartCardInvokerService;

            // ISmartcard properties set.
            this.CardName = reader.SmartcardName;
            // The card name goes to the invoker as ASCII bytes and the provider name comes back as
            // ASCII bytes, so non-ASCII characters don't survive the round trip.
            this.ProviderName = Encoding.ASCII.GetString(smartCardInvokerService.GetSmartcardCryptographicProviderNames(Encoding.ASCII.GetBytes(this.CardName)));

            // The context is needed only while the constructor loads data; it is released below
            // even if loading throws, so no context stays open per card.
            var smartcardContext = smartCardInvokerService.GetSmartcardContext(
                this.SmartcardReader.ReaderName,
                this.ProviderName);
            try
            {
                this.algorithms = this.LoadAlgorithms(smartcardContext);
                this.certificateContainers = this.LoadCertificateContainers(smartcardContext);
            }
            finally
            {
                // A zero handle is never passed to ReleaseSmartcardContext.
                if (smartcardContext != IntPtr.Zero)
                {
                    smartCardInvokerService.ReleaseSmartcardContext(smartcardContext);
                }
            }
        }

        /// <summary>
        /// Gets SmartCard name.
        /// </summary>
        public string CardName { get; }

        /// <summary>
        /// Gets SmartCard cryptographic Provider name.
        /// </summary>
        public string ProviderName { get; }

        /// <summary>
        /// Gets the linked SmartCardReader.
        /// </summary>
        public ISmartcardReader SmartcardReader { get; }

        /// <summary>
        /// Gets all certificates as <see cref="SmartcardCertificate"/>  kept in internal certificate store.
        /// </summary>
        /// <returns>All certificates in internal certificate store as enumerable.</returns>
        public IDictionary<string, SmartcardCertificate> GetCertificateContainers()
        {
            // This returns the internal dictionary itself, not a copy.
            return this.certificateContainers;
        }

        public IEnumerable<SmartcardCertificate> GetCertificates()
        {
            // This builds a fresh list on each call, so callers get a snapshot of the loaded
            // certificates.
            return this.certificateContainers.Values.ToList();
        }

        /// <summary>
        /// Gets list of <see cref="SmartcardAlgorithm"/> objects stored in <see cref="Smartcard"/> cryptographic provider context.
        /// </summary>
        /// <returns>List of cryptographic algorithms.</returns>
        public IEnumerable<SmartcardAlgorithm> GetCryptographicAlgorithms()
        {
            return this.algorithms;
        }

        private IEnumerable<SmartcardAlgorithm> LoadAlgorithms(IntPtr smartcardContext)
        {
            return this.smartcardInvokerService.GetAlgorithms(smartcardContext);
        }

        /// <summary>
        /// Containers with no certificate are skipped. Each certificate keeps a back reference to
        /// this card.
        /// </summary>
        private IDictionary<string, SmartcardCertificate> LoadCertificateContainers(IntPtr smartcardContext)
        {
            var certificates = new Dictionary<string, SmartcardCertificate>();

            var containerNames = this.smartcardInvokerService.GetContainers(smartcardContext);
            foreach (var containerName in containerNames)
            {
                var certificate = this.smartcardInvokerService.GetContainerCertificate(containerName, this.ProviderName);
                if (certificate == null)
                {
                    continue;
                }

                var smartcardCertificate = new SmartcardCertificate
                {
                    Certificate = certificate,
                    ContainerName = containerName,
                    ProviderName = this.ProviderName,
                    LinkedSmartcard = this,
                };

                // Dictionary.Add throws if a container name appears twice, which would make
                // construction fail.
                certificates.Add(containerName, smartcardCertificate);
            }

            return certificates;
        }
    }
}
