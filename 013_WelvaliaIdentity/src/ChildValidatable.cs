/*
 * Wraps a parsed string node whose first child holds the text, and compares or matches it against
 * another such node, folding case when asked. Subclasses pick the case rule through the
 * constructor flag and may pass a comparer. CompareTo orders two values through that comparer, and
 * IsValidValue tests them for equality. Both read their text through GetStringValue.
 */
namespace Welvalia.Identity
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Irony.Interpreter.Ast;
    using JetBrains.Annotations;
    using Welvalia.Identity.Contracts;

    /// <summary>
    /// Represents seamingles chaining childvalidatables
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:File may only contain a single type",
        Justification = "It's all about CaseSensitive and CaseInsensitive ChildValidatables")]
    public abstract class ChildValidatable<TComparer> : ChildValidatable, IValue, IValidatable
        where TComparer : class, System.Collections.Generic.IComparer<string>, new()
    {
        /// <summary>
        /// Set once at construction. When false, both strings are lower-cased with the invariant
        /// culture before CompareTo and IsValidValue use them.
        /// </summary>
        private readonly bool caseSensitive;

        private readonly TComparer comparer;

        /// <inheritdoc />
        protected ChildValidatable(bool caseSensitiv, [CanBeNull] TComparer comparer = null)
        {
            // A null comparer falls back to a new TComparer from its parameterless constructor, so
            // comparer is never null after construction.
            this.comparer = comparer;

            if (comparer == null)
            {
                this.comparer = new TComparer();
            }

            this.caseSensitive = caseSensitiv;
        }

        /// <inheritdoc />
        string IValue.AsString => GetStringValue(this)?.Value;

        /// <inheritdoc />
        public int CompareTo(IValue other)
        {
            // If other is not a ChildValidatable, or its first child is not a StringValue, this
            // yields null and the method ends in the exception below.
            var otherValue = GetStringValue(other as ChildValidatable);
            var thisValue = GetStringValue(this);

            if (otherValue != null && thisValue != null)
            {
                var thisStr = thisValue.Value;
                var otherStr = otherValue.Value;

                if (!this.caseSensitive)
                {
                    thisStr = thisStr.ToLowerInvariant();
                    otherStr = otherStr.ToLowerInvariant();
                }

                // Case folding runs before this call. With caseSensitive false, "ABC" and "abc"
                // both reach the comparer as "abc", and a standard comparer returns 0.
                return this.comparer.Compare(thisStr, otherStr);
            }

            throw new Exception("only StringValues can be compaired!");
        }

        /// <inheritdoc />
        public bool IsValidValue(IValue value)
        {
            var otherValue = GetStringValue(value as ChildValidatable);
            var thisValue = GetStringValue(this);

            if (thisValue != null && otherValue != null)
            {
                var thisStr = thisValue.Value;
                var otherStr = otherValue.Value;

                if (!this.caseSensitive)
                {
                    thisStr = thisStr.ToLowerInvariant();
                    otherStr = otherStr.ToLowerInvariant();
                }

                // Equality uses ordinal string Equals rather than comparer, so a custom comparer
                // affects ordering only. A missing string on either side gives false here instead
                // of throwing.
                return thisStr.Equals(otherStr);
            }

            return false;
        }

        private static StringValue GetStringValue(ChildValidatable childValidatable)
        {
            StringValue tmp = null;
            // Only the first child node is checked. A null node, a node with no children, or a
            // first child of another type all give null.
            if (childValidatable != null && childValidatable.ChildNodes.Count > 0 && childValidatable.ChildNodes[0] is StringValue value)
            {
                tmp = value;
            }

            return tmp;
        }
    }
}
