namespace Welvalia.Contracts.Attribute
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// It makes no sense to provide this attribute with a custom name since
    /// the type we are registering IS the name
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class RegisterAsITypeNamePerCallAttribute : RegistrationAttribute
    {
        /// <summary>
        /// Marks a class as registered a service being return by-type / by-pass based on the class type
        /// name. The decorated class instances will have a lifetime based per call
        /// </summary>
        public RegisterAsITypeNamePerCallAttribute()
        {
        }
    }
}
