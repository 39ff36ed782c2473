namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System.Diagnostics.CodeAnalysis;

    using SystemInterface.Security.Certificate;

    /// <summary>
    /// Cryptographic certificate object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    public class SmartcardCertificate
    {
        /// <summary>
        /// Gets or sets certificate (<see cref="IX509Certificate"/>).
        /// </summary>
        public IX509Certificate Certificate { get; set; }

        /// <summary>
        /// Gets or sets certificate container name.
        /// </summary>
        public string ContainerName { get; set; }

        /// <summary>
        /// Gets or sets linked <see cref="ISmartcard"/>.
        /// </summary>
        public ISmartcard LinkedSmartcard { get; set; }

        /// <summary>
        /// Gets or sets name of cryptographic provider that holds certificate container.
        /// </summary>
        public string ProviderName { get; set; }
    }
}
