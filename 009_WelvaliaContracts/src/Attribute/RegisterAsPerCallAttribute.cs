namespace Welvalia.Contracts.Attribute
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// RegisterAsPerCallAttribute indicates that the decorated class should be registered as a instance
    /// that will always instantiate a new instance as per call
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegisterAsPerCallAttribute : RegisterAsAttributeBase
    {
        /// <summary>
        /// Marks a class as registered a service being return as a new transient on each request.
        /// </summary>
        /// <param name="contractType">Contract/Interface type this class inherit</param>
        /// <param name="contractTypes">Additional Contract/Interface types this class inherit</param>
        public RegisterAsPerCallAttribute(Type contractType, params Type[] contractTypes) :
            base(contractType, contractTypes)
        {
        }
    }
}
