using System;

namespace Welvalia.Pams.License.Client.AuthenticationServices
{
    /// <summary>
    /// This class contains additional informations about the authentication context.
    /// This especially addresses the authentication via smartcard.
    /// </summary>
    public class SmartcardAuthenticationContext: IEquatable<SmartcardAuthenticationContext>
    {
        #region Properties

        /// <summary>
        /// Gives <c>true</c> if the card are adressing issues (locked, incorrect pin) or if the card may be locked after the next attempt to enter the pin,
        /// otherwise <c>false</c>.
        /// </summary>
        public bool InvalidPasswordEntered { get; set; }

        /// <summary>
        /// Gives the number of remaining retries if available (<c>null</c> otherwise).
        /// </summary>
        public uint? RemainingRetries { get; set; }

        #endregion

        #region Implementation of Equality members

        /// <summary>
        /// Compares the given instance with this instance.
        /// </summary>
        /// <param name="other"> The instance to compare this instance with. </param>
        /// <returns><c>true</c> if the parameters are equal (<see cref="Equals(object)"/>)</returns>
        public bool Equals(SmartcardAuthenticationContext other)
        {
            SmartcardAuthenticationContext self = this;
            
            // This is a class, so a null argument is never equal to an existing instance.
            if (other == null)
            {
                return false;
            }

            // The same reference is equal without comparing fields.
            if (ReferenceEquals(self, other))
            {
                return true;
            }

            // Lifted equality on uint? is true when both are null and false when only one is, so
            // "unknown retries" never equals a count of 0.
            bool remainingRetriesEquals = self.RemainingRetries == other.RemainingRetries;
            return self.InvalidPasswordEntered == other.InvalidPasswordEntered && remainingRetriesEquals;
        }

        /// <summary>
        /// Compares the given instance with this instance.
        /// </summary>
        /// <param name="obj"> The object to compare this instance with. </param>
        /// <returns><c>true</c> if the objects are equal (<see cref="Equals(object)"/>)</returns>
        public override bool Equals(object obj)
        {
            SmartcardAuthenticationContext self = this;

            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(self, obj))
            {
                return true;
            }

            // The exact type check means an instance of a derived class never equals a base
            // instance, which keeps the comparison symmetric.
            return obj.GetType() == self.GetType() && Equals((SmartcardAuthenticationContext) obj);
        }

        /// <summary>
        /// Calculates the hash code.
        /// </summary>
        /// <returns>The calculated hash code.</returns>
        /// <seealso cref="Object.GetHashCode()"/>
        public override int GetHashCode()
        {
            unchecked
            {
                SmartcardAuthenticationContext self = this;
                // Nullable GetHashCode gives 0 for null, so a null retry count hashes the same as
                // 0. Equals still tells them apart.
                return (self.InvalidPasswordEntered.GetHashCode() * 397) ^ self.RemainingRetries.GetHashCode();
            }
        }

        #endregion
    }
}
