namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System.Collections.Generic;

    /// <summary>
    /// Lists the readers on the device and the certificates of the plugged smart cards.
    /// </summary>
    public interface ISmartcardEnumerationService
    {
        IEnumerable<SmartcardCertificate> GetCertificatesForPluggedSmartcards();

        IEnumerable<ISmartcardReader> GetSmartcardReaders();
    }
}
