namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System.Collections.Generic;

    /// <summary>
    /// A smart card plugged in a <see cref="ISmartcardReader"/>.
    /// </summary>
    public interface ISmartcard
    {
        string CardName { get; }

        string ProviderName { get; }

        ISmartcardReader SmartcardReader { get; }

        IDictionary<string, SmartcardCertificate> GetCertificateContainers();

        IEnumerable<SmartcardCertificate> GetCertificates();

        IEnumerable<SmartcardAlgorithm> GetCryptographicAlgorithms();
    }
}
