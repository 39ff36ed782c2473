namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.Collections.Generic;

    using SystemInterface.Security.Certificate;

    /// <summary>
    /// Native smart card calls (winscard and the cryptographic provider) behind one service.
    /// </summary>
    public interface ISmartcardInvokerService
    {
        IEnumerable<SmartcardAlgorithm> GetAlgorithms(IntPtr smartcardContext);

        IX509Certificate GetContainerCertificate(string containerName, string providerName);

        IEnumerable<string> GetContainers(IntPtr smartcardContext);

        IntPtr GetCurrentSmartcardScopeContext();

        /// <summary>
        /// Reader names separated by NUL characters; empty when there is no reader.
        /// </summary>
        string GetReadersNames();

        PInvoke.SCARD_READERSTATE GetReaderState(string readerName);

        IntPtr GetSmartcardContext(string readerName, string providerName);

        byte[] GetSmartcardCryptographicProviderNames(byte[] cardName);

        byte[] GetSmartCardName(byte[] rgbAtr);

        void ReleaseSmartcardContext(IntPtr context);
    }
}
