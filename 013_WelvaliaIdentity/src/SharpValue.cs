/*
 * String value that can neither be compared nor accept anything: CompareTo always throws, so as a
 * RangeDefinition bound it makes that range reject every value, and IsValidValue itself always
 * returns false.
 */
namespace Welvalia.Identity
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using JetBrains.Annotations;
    using Welvalia.Aspects;
    using Welvalia.Identity.Contracts;

    [SuppressMessage("Design", "CA1036:Override methods on comparable types", Justification = "We dont need the oprerators")]
    public class SharpValue : StringValue, IValue, IComparable<IValue>, IValidatable
    {
        [NullParameterCheckAspect]
        public int CompareTo(IValue other)
        {
            throw new Exception("not comparable");
        }

        public bool IsValidValue([CanBeNull] IValue value)
        {
            return false;
        }
    }
}
