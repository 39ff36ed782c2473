namespace Welvalia.Contracts.Attribute
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Base attribute for all lifetime model register as attribute
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public abstract class RegisterAsAttributeBase : RegistrationAttribute
    {
        /// <summary>
        /// Initializes <see cref="RegisterAsAttributeBase"/> using singular and plural names
        /// </summary>
        protected RegisterAsAttributeBase(Type contractType, params Type[] contractTypes)
        {
            // The required first contract always comes first, followed by the params extras in the
            // order given. An attribute with a single contract therefore yields an array of length
            // 1, and duplicates are kept as they are.
            ContractTypes = new[] { contractType }.Concat(contractTypes).ToArray();
        }

        /// <summary>
        /// Service Contract Types associates with a given service
        /// </summary>
        public Type[] ContractTypes { get; }
    }
}
