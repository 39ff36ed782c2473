namespace Welvalia.Contracts.Attribute
{
    using System;

    /// <summary>
    /// Base attribute for all type of registration
    /// </summary>
    public abstract class RegistrationAttribute : Attribute
    {
        /// <summary>
        /// Initializes <see cref="RegistrationAttribute"/>.
        /// </summary>
        protected RegistrationAttribute()
            : base()
        {
        }
    }
}
