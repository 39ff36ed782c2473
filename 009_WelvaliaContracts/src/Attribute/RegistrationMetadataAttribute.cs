namespace Welvalia.Contracts.Attribute
{
    using System;

    /// <summary>
    /// The <see cref="RegistrationMetadataAttribute"/> is placed alongside
    /// other registration attributes to indicate how it should be configured.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class RegistrationMetadataAttribute : Attribute
    {
        /// <summary>
        /// Initializes an instance of <see cref="RegistrationMetadataAttribute"/>.
        /// </summary>
        /// <param name="registrationType">The registration type.</param>
        public RegistrationMetadataAttribute(Type registrationType)
        {
            // Stored without checks, so a null type is kept as null and any validation is left to
            // the code that reads this attribute.
            RegistrationType = registrationType;
        }

        /// <summary>
        /// Gets the class type by which the class is registered.
        /// </summary>
        public Type RegistrationType { get; }
    }
}
