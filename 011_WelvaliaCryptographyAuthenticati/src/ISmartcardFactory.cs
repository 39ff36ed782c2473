namespace Welvalia.Cryptography.Authentication.Smartcards
{
    /// <summary>
    /// Creates the <see cref="ISmartcard"/> plugged in a reader.
    /// </summary>
    public interface ISmartcardFactory
    {
        ISmartcard Create(ISmartcardReader reader);
    }
}
