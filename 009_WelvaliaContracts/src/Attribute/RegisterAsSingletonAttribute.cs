namespace Welvalia.Contracts.Attribute
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// RegisterAsSingletonAttribute indicates that the decorated class should be registered as a singleton instance
    /// that will always instantiate once instance and give its handle to multiple consumers
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegisterAsSingletonAttribute : RegisterAsAttributeBase
    {
        /// <summary>
        /// Marks a class as registered a service being return as a singleton on each request.
        /// </summary>
        /// <param name="contractType">Contract/Interface type this class inherit</param>
        /// <param name="contractTypes">Additional Contract/Interface types this class inherit</param>
        public RegisterAsSingletonAttribute(Type contractType, params Type[] contractTypes) :
            base(contractType, contractTypes)
        {
        }

        /// <summary>
        /// Optional name for an alternative registration for a given service
        /// </summary>
        public string Name { get; set; }
    }
}
