/*
 * Inclusive range test: Init takes the first two mapped children of the parse node as the lower
 * and upper bound, and IsValidValue accepts a value lying between them.
 */
namespace Welvalia.Identity
{
    using System;
    using Irony.Ast;
    using Irony.Interpreter.Ast;
    using Irony.Parsing;
    using JetBrains.Annotations;
    using Welvalia.Aspects;
    using Welvalia.Identity.Contracts;

    public class RangeDefinition : AstNode, IValidatable
    {
        public IComparable<IValue> From
        {
            get;
            set;
        }

        public IComparable<IValue> To
        {
            get;
            set;
        }

        [NullParameterCheckAspect]
        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            var children = treeNode.GetMappedChildNodes();
            From = (IComparable<IValue>)this.AddChild(string.Empty, children[0]);
            To = (IComparable<IValue>)this.AddChild(string.Empty, children[1]);
        }

        public bool IsValidValue([CanBeNull] IValue value)
        {
            try
            {
                // Both ends count as inside, and an exception from either comparison, such as the
                // one SharpValue always throws, makes the value invalid instead of passing on.
                return this.From.CompareTo(value) <= 0 && this.To.CompareTo(value) >= 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
