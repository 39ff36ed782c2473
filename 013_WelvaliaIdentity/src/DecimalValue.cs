/*
 * Turns a numeric token into a decimal and compares it only against other DecimalValue nodes. Init
 * keeps the raw text in AsString and parses the number according to its prefix. CompareTo throws
 * for other value types, while IsValidValue returns false for them.
 */
namespace Welvalia.Identity
{
    using System;
    using System.Globalization;
    using Irony.Ast;
    using Irony.Interpreter.Ast;
    using Irony.Parsing;
    using JetBrains.Annotations;
    using Welvalia.Identity.Contracts;

    /// <summary>
    /// Represents a node which holds a decimal value
    /// </summary>
    /// <remarks>
    /// 1.1, h1, o1, b1
    /// </remarks>
    public class DecimalValue : AstNode, IValue, IValidatable
    {
        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public decimal Value { get; set; }

        string IValue.AsString => this.AsString;

        /// <inheritdoc />
        public int CompareTo([CanBeNull]IValue other)
        {
            // A null or non-decimal operand throws here. Comparison.IsValidValue catches this and
            // returns false.
            if (!(other is DecimalValue value))
            {
                throw new Exception("MustBeDecimalException");
            }

            return this.Value.CompareTo(value.Value);
        }

        /// <inheritdoc />
        public override void Init([CanBeNull] AstContext context, ParseTreeNode treeNode)
        {
            var str = treeNode.Token.Text;
            this.AsString = str;

            // The dot check comes first, so "1.5" becomes 1.5. Otherwise a prefix picks the base:
            // "h1F" gives 31, "o17" gives 15, "b101" gives 5, and plain digits parse as base 10.
            // The prefix forms go through Int64, so they yield whole numbers only.
            if (str.Contains("."))
            {
                this.Value = decimal.Parse(str, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            }
            else if (str.StartsWith("o"))
            {
                this.Value = Convert.ToInt64(str.TrimStart('o'), 8);
            }
            else if (str.StartsWith("h"))
            {
                this.Value = Convert.ToInt64(str.TrimStart('h'), 16);
            }
            else if (str.StartsWith("b"))
            {
                this.Value = Convert.ToInt64(str.TrimStart('b'), 2);
            }
            else
            {
                this.Value = Convert.ToInt64(str);
            }
        }

        /// <inheritdoc />
        public bool IsValidValue([CanBeNull]IValue value)
        {
            if (!(value is DecimalValue decimalValue))
            {
                return false;
            }

            // Compares the parsed numbers rather than the text, so the tokens "h10" and "16"
            // match.
            return decimalValue.Value.Equals(this.Value);
        }
    }
}
