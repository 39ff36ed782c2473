/*
 * Identity whose whole XML content is a single text value. Equality is value-based: the operators
 * go through the static object.Equals, which handles nulls before calling the override. The
 * override accepts only objects whose exact runtime type is LiuipIdentity, then compares the Value
 * strings ordinally and case-sensitively.
 */
namespace Welvalia.Pams.License
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using JetBrains.Annotations;
    using System.Xml.Serialization;
    
    [DebuggerDisplay("LiuipIdentity: Value={Value}")]
    public class LiuipIdentity : IdentityBase, IEquatable<LiuipIdentity>
    {
        /// <StatementCoverageIntentional/>
        public LiuipIdentity()
        {
        }

        /// <StatementCoverageIntentional/>
        public LiuipIdentity(string value)
        {
            this.Value = value;
        }

        /// <StatementCoverageIntentional/>
        [XmlText]
        [UsedImplicitly]
        public string Value { get; set; }

        /// <StatementCoverageIntentional/>
        /// <inheritdoc cref="object" />
        public static bool operator ==(LiuipIdentity left, LiuipIdentity right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc cref="object" />
        /// <StatementCoverageIntentional/>
        public static bool operator !=(LiuipIdentity left, LiuipIdentity right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc cref="object" />
        /// <StatementCoverageIntentional/>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Because of this exact-type test, an instance of a derived class never equals a plain
            // LiuipIdentity, even with the same Value.
            if (obj.GetType() != typeof(LiuipIdentity)) return false;

            return ((IEquatable<LiuipIdentity>)this).Equals((LiuipIdentity) obj);
        }

        /// <inheritdoc cref="object" />
        /// <StatementCoverageIntentional/>
        public override int GetHashCode()
        {
            // A null Value hashes to 0, which matches Equals, where two null Values count as
            // equal.
            return Value?.GetHashCode() ?? 0;
        }

        /// <inheritdoc cref="IEquatable{T}" />
        /// <StatementCoverageIntentional/>
        bool IEquatable<LiuipIdentity>.Equals(LiuipIdentity other)
        {
            // This == uses the overloaded operator, which resolves through object.Equals(other,
            // null) and returns false for a non-null other without calling back into this method.
            if (other == null)
            {
                return false;
            }

            if(ReferenceEquals(this,other))
            {
                return true;
            }

            return Equals(other.Value,Value);
        }
    }
}
