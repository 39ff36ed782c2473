namespace Welvalia.Cryptography.Authentication.Smartcards
{
    /// <summary>
    /// A smart card reader and the card it holds, if any.
    /// </summary>
    public interface ISmartcardReader
    {
        string ReaderName { get; }

        ISmartcard Smartcard { get; }

        string SmartcardName { get; }

        SmartcardState State { get; }

        void UpdateData();
    }
}
