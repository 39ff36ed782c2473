/*
 * Holds one operator-and-operand test parsed from the tree and checks a candidate value against
 * it. Init reads the operator text and the operand node. IsValidValue then maps the operator to
 * CompareTo or IsValidValue on the candidate.
 */
namespace Welvalia.Identity
{
    using Irony.Ast;
    using Irony.Interpreter.Ast;
    using Irony.Parsing;
    using Welvalia.Identity.Contracts;

    /// <summary>
    /// Represents a node which handles comparison
    /// </summary>
    public class Comparison : AstNode, IValidatable
    {
        /// <summary>
        /// Gets or sets the operator
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public IValue Value { get; set; }

        /// <inheritdoc />
        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            // Expects at least two mapped children: the operator token first and the operand
            // second. The operand node must implement IValue, or the cast below throws.
            var nodes = treeNode.GetMappedChildNodes();
            this.Operator = this.AddChild(string.Empty, nodes[0]).AsString;

            this.Value = (IValue)this.AddChild(string.Empty, nodes[1]);
        }

        /// <inheritdoc />
        public bool IsValidValue(IValue value)
        {
            try
            {
                // The candidate is the receiver. With "<", operand 5 and candidate 3, the call is
                // 3.CompareTo(5), which is below 0, so the result is true. Any exception, such as
                // a type mismatch, gives false, and so does any operator not listed.
                switch (this.Operator)
                {
                    case "<=":
                        return value.CompareTo(this.Value) <= 0;
                    case "<":
                        return value.CompareTo(this.Value) < 0;
                    case ">":
                        return value.CompareTo(this.Value) > 0;
                    case ">=":
                        return value.CompareTo(this.Value) >= 0;
                    case "=":
                        return value.IsValidValue(this.Value);
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
