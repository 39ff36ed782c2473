namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System;
    using System.Security;

    /// <summary>
    /// The card's minidriver, loaded for one smart card.
    /// </summary>
    public interface IMiniDriver : IDisposable
    {
        void AuthenticatePin(SecureString pin);
    }
}
