namespace Welvalia.Cryptography.Authentication.Smartcards
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Cryptographic algorithm object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    public class SmartcardAlgorithm
    {
        /// <summary>
        /// Gets or sets cryptographic algorithm long name.
        /// </summary>
        public string LongName { get; set; }

        /// <summary>
        /// Gets or sets cryptographic algorithm short name.
        /// </summary>
        public string ShortName { get; set; }
    }
}
