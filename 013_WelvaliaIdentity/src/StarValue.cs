/*
 * Wildcard validator: IsValidValue returns true for every value, null included, so inside a
 * RangeList it makes the whole list accept everything.
 */
namespace Welvalia.Identity
{
    using Irony.Interpreter.Ast;
    using JetBrains.Annotations;
    using Welvalia.Identity.Contracts;

    public class StarValue : AstNode, IValidatable
    {
        public bool IsValidValue([CanBeNull] IValue value)
        {
            return true;
        }

        public override string ToString()
        {
            return "Star";
        }
    }
}
