namespace Welvalia.Contracts.Attribute
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    ///     RegisterAsApplicationSingletonAttribute indicates that the decorated class should be registered as a singleton instance
    ///     that will by default return the application's instance
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class RegisterAsApplicationSingletonAttribute : RegisterAsAttributeBase
    {
        /// <summary>
        /// Marks a class as registered a service being return as application singleton.
        /// </summary>
        /// <param name="contractType">Contract/Interface type this class inherit</param>
        /// <param name="contractTypes">Additional Contract/Interface types this class inherit</param>
        public RegisterAsApplicationSingletonAttribute(Type contractType, params Type[] contractTypes) :
            base(contractType, contractTypes)
        {
        }

        /// <summary>
        /// Optional name for an alternative registration for a given service
        /// </summary>
        public string Name { get; set; }
    }
}
