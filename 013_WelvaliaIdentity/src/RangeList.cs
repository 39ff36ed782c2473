/*
 * Union of validators: Init turns every mapped child of the parse node into a child AST node named
 * by its grammar term and keeps it as an IValidatable, and IsValidValue accepts a value when at
 * least one of them does.
 */
namespace Welvalia.Identity
{
    using System.Collections.Generic;
    using System.Linq;
    using Irony.Ast;
    using Irony.Interpreter.Ast;
    using Irony.Parsing;
    using JetBrains.Annotations;
    using Welvalia.Aspects;
    using Welvalia.Identity.Contracts;

    public class RangeList : AstNode, IQualifierRange, IValidatable
    {
        public RangeList()
        {
            this.Validatables = new List<IValidatable>();
        }

        public List<IValidatable> Validatables { get; }

        [NullParameterCheckAspect]
        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);

            foreach (var node in treeNode.GetMappedChildNodes())
            {
                this.Validatables.Add((IValidatable)this.AddChild(node.Term.Name, node));
            }
        }

        public bool IsValidValue([CanBeNull] IValue value)
        {
            // Stops at the first member that accepts; with no members it returns false.
            return this.Validatables.Any(validable => validable.IsValidValue(value));
        }
    }
}
