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
            this.Expression = new System.Text.RegularExpressions.Regex("^" + StripWrapper(this.AddChild(string.Empty, treeNode.ChildNodes[0]).AsString) + "$");
        }

        private static string StripWrapper(string text)
        {
            if (text.Length >= 2 && text[0] == '{' && text[text.Length - 1] == '}')
            {
                text = text.Substring(1, text.Length - 2);
            }

            if (text.StartsWith("^"))
            {
                text = text.Substring(1);
            }

            int slashes = 0;
            while (slashes < text.Length - 1 && text[text.Length - 2 - slashes] == '\\')
            {
                slashes++;
            }

            if (text.EndsWith("$") && slashes % 2 == 0)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text;
        }

        [NullParameterCheckAspect]
        public bool IsValidValue(IValue value)
        {
            return this.Expression.IsMatch(value.AsString);
        }
    }
}
