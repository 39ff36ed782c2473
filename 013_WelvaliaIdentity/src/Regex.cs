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
            this.Expression = new System.Text.RegularExpressions.Regex("^" + this.AddChild(string.Empty, treeNode.ChildNodes[0]).AsString.Trim(new char[] { '{', '}', '^', '$' }) + "$");
        }

        [NullParameterCheckAspect]
        public bool IsValidValue(IValue value)
        {
            return this.Expression.IsMatch(value.AsString);
        }
    }
}
