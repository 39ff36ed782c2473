namespace Welvalia.Cryptography.Authentication.Smartcards
{
    /// <summary>
    /// Creates a <see cref="ISmartcardReader"/> by its name.
    /// </summary>
    public interface ISmartcardReaderFactory
    {
        ISmartcardReader Create(string smartcardReaderName);
    }
}
