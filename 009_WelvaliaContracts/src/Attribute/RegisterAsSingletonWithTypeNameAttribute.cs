namespace Welvalia.Contracts.Attribute
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Adds a registration where the contract type is the actual type to be implemented
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class RegisterAsSingletonWithTypeNameAttribute : RegisterAsSingletonAttribute
    {
        /// <summary>
        /// Marks a class as registered a service being return by-type / by-pass based on the class type
        /// name. The decorated class instances will have a lifetime based as on singleton
        /// </summary>
        /// <param name="contractType">Contract/Interface type this class inherit</param>
        /// <param name="contractTypes">Additional Contract/Interface types this class inherit</param>
        public RegisterAsSingletonWithTypeNameAttribute(Type contractType, params Type[] contractTypes) :
            base(contractType, contractTypes)
        {
        }
    }
}
