namespace Welvalia.Identity
{
    using JetBrains.Annotations;

    /// <summary>
    /// Represents a case-sensitive ChildValidatable
    /// </summary>
    /// <typeparam name="TComparer">
    /// The IComparer used to compare values against this one
    /// </typeparam>
    public class CaseSensitive<TComparer> : ChildValidatable<TComparer>
        where TComparer : class, System.Collections.Generic.IComparer<string>, new()
    {
        /// <inheritdoc />
        public CaseSensitive()
            : this(default(TComparer))
        {
        }

        /// <inheritdoc />
        public CaseSensitive([CanBeNull] TComparer comparer)
            : base(true, comparer)
        {
        }
    }
}
