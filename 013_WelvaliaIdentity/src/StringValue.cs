/*
 * AST node for a string token: Init copies the text of the token's value into both Value and the
 * node's AsString, so a parent that reads AsString gets the literal.
 */
namespace Welvalia.Identity
{
    using Irony.Ast;
    using Irony.Interpreter.Ast;
    using Irony.Parsing;
    using JetBrains.Annotations;
    using Welvalia.Aspects;

    public class StringValue : AstNode
    {
        public string Value { get; set; }

        [NullParameterCheckAspect]
        public override void Init([CanBeNull] AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            this.Value = treeNode.Token.Value.ToString();
            this.AsString = this.Value;
        }
    }
}
