using System;
using JetBrains.Annotations;
using SystemInterface.Security.Certificate;

namespace Welvalia.Pams.License.Client.AuthenticationServices
{
    /// <summary>
    /// Gives information about the result of an authentication.
    /// </summary>
    public struct AuthenticateResult: IEquatable<AuthenticateResult>
    {
        #region Properties

        /// <summary>
        /// The certificate that was found in case of success, otherwise <c>null</c>.
        /// </summary>
        [CanBeNull]
        public IX509Certificate Certificate { get; set; }

        /// <summary>
        /// Gives the reason for negative results. This property is not valid for positive results.
        /// </summary>
        public NegativeResultReason Reason { get; set; }

        /// <summary>
        /// Gives the result of the authentication.
        /// </summary>
        public bool Result { get; set; }

        #endregion

        #region Operators

        /// <summary>
        /// Compares the two given instances.
        /// </summary>
        public static bool operator ==(AuthenticateResult left, AuthenticateResult right)
        {
            // AuthenticateResult is a struct, so neither side can be null and the comparison
            // always goes through the typed Equals.
            return left.Equals(right);
        }

        /// <summary>
        /// Compares the two given instances (inverted).
        /// </summary>
        public static bool operator !=(AuthenticateResult left, AuthenticateResult right)
        {
            return !left.Equals(right);
        }

        #endregion

        #region Implementation of Equality members

        /// <summary>
        /// Compares the given instance with this instance.
        /// </summary>
        public bool Equals(AuthenticateResult other)
        {
            // Equals(object, object) treats two null certificates as equal and otherwise defers to
            // the certificate's own equality. Reason is compared even for positive results, where
            // it carries no meaning.
            return Equals(Certificate, other.Certificate) && Reason == other.Reason && Result == other.Result;
        }

        /// <summary>
        /// Compares the given object with this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed AuthenticateResult matches, while null or any other type gives false.
            return obj is AuthenticateResult && Equals((AuthenticateResult)obj);
        }

        /// <summary>
        /// Calculates the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // The multiply and xor may overflow, and unchecked lets them wrap instead of throwing.
            unchecked
            {
                // A null certificate contributes 0, which matches Equals treating two null
                // certificates as equal.
                int hashCode = (Certificate != null ? Certificate.GetHashCode() : 0);
                // Multiplying by 397 before each xor keeps the field order significant, so swapped
                // values rarely give the same hash.
                hashCode = (hashCode * 397) ^ (int)Reason;
                hashCode = (hashCode * 397) ^ Result.GetHashCode();
                return hashCode;
            }
        }

        #endregion
    }
}
