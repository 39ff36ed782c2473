namespace Welvalia.Identity
{
    using System.Diagnostics.CodeAnalysis;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents a case-insensitive ChildValidatable
    /// </summary>
    /// <typeparam name="TComparer">
    /// The IComparer used to compare values against this one
    /// </typeparam>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "It's all about CaseSensitive and CaseInsensitive ChildValidatables")]
    public class CaseInsensitive<TComparer> : ChildValidatable<TComparer>
        where TComparer : class, System.Collections.Generic.IComparer<string>, new()
    {
        /// <inheritdoc />
        public CaseInsensitive()
            : this(default(TComparer))
        {
        }

        /// <inheritdoc />
        public CaseInsensitive([CanBeNull] TComparer comparer)
            : base(false, comparer)
        {
        }
    }
}
