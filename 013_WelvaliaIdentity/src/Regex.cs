namespace Welvalia.Identity
{
    using Irony.Ast;
    using Irony.Interpreter.Ast;
    using Irony.Parsing;
    using JetBrains.Annotations;
    using Welvalia.Aspects;
    using Welvalia.Identity.Contracts;

    public class Regex : AstNode, IQualifierRange, IValidatable
    {
        public System.Text.RegularExpressions.Regex Expression { get; set; }

        [NullParameterCheckAspect]
        public override void Init([CanBeNull] AstContext context, ParseTreeNode treeNode)
        {
            // Only the enclosing braces are removed; an own "^" or "$" of the pattern is an anchor
            // again beside the added ones, so it changes nothing.
            var wrapped = this.AddChild(string.Empty, treeNode.ChildNodes[0]).AsString;
            this.Expression = new System.Text.RegularExpressions.Regex("^" + wrapped.Substring(1, wrapped.Length - 2) + "$");
        }

        [NullParameterCheckAspect]
        public bool IsValidValue(IValue value)
        {
            return this.Expression.IsMatch(value.AsString);
        }
    }
}
