namespace Welvalia.Cryptography.Authentication.Smartcards
{
    /// <summary>
    /// Creates the <see cref="IMiniDriver"/> of a smart card.
    /// </summary>
    public interface IMiniDriverFactory
    {
        IMiniDriver Create(ISmartcard smartcard);
    }
}
