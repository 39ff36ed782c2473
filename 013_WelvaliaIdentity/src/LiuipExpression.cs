namespace Welvalia.Identity;

using System.Collections.Generic;
using Irony.Parsing;

/// <summary>
/// Builder to ease BNF expression for liuip.
/// </summary>
public class LiuipExpression
{
    /// <summary>
    /// Holds the terms in the order they were concatenated; the first is the term the instance was
    /// created with.
    /// </summary>
    private readonly List<BnfTerm> terms;

    /// <summary>
    /// Initializes a new instance of the <see cref="LiuipExpression" /> class.
    /// </summary>
    /// <param name="term">Init with this term.</param>
    public LiuipExpression(BnfTerm term)
    {
        this.terms = new List<BnfTerm>();
        this.terms.Add(term);
    }

    /// <summary>
    /// Implicit conversion implementation for string.
    /// </summary>
    /// <param name="symbol">Convert from.</param>
    /// <returns>Converted value.</returns>
    public static implicit operator LiuipExpression(string symbol) => new LiuipExpression(Grammar.CurrentGrammar.ToTerm(symbol));

    /// <summary>
    /// Implicit conversion implementation for Terminal.
    /// </summary>
    /// <param name="term">Convert from.</param>
    /// <returns>Converted value.</returns>
    public static implicit operator LiuipExpression(Terminal term) => new LiuipExpression(term);

    /// <summary>
    /// Implicit conversion implementation for NonTerminal.
    /// </summary>
    /// <param name="nonTerminal">Convert from.</param>
    /// <returns>Converted value.</returns>
    public static implicit operator LiuipExpression(NonTerminal nonTerminal) => new LiuipExpression(nonTerminal);

    /// <summary>
    /// Operator + implmentation to concatenate both <see cref="LiuipExpression" />.
    /// </summary>
    /// <param name="term1">First string.</param>
    /// <param name="term2">Second string.</param>
    /// <returns>Concatenated instance.</returns>
    public static LiuipExpression operator +(LiuipExpression term1, LiuipExpression term2)
    {
        return OpPlus(term1, term2);
    }

    /// <summary>
    /// Operator + implmentation to concatenate <see cref="LiuipExpression"/> with implicit string conversion.
    /// </summary>
    /// <param name="term1">First string.</param>
    /// <param name="symbol2">Second string.</param>
    /// <returns>Concatenated instance.</returns>
    public static LiuipExpression operator +(LiuipExpression term1, string symbol2)
    {
        return OpPlus(term1, symbol2);
    }

    /// <summary>
    /// Operator + implmentation to concatenate <see cref="LiuipExpression"/> with implicit string conversion.
    /// </summary>
    /// <param name="symbol1">First string.</param>
    /// <param name="term2">Second string.</param>
    /// <returns>Concatenated instance.</returns>
    public static LiuipExpression operator +(string symbol1, LiuipExpression term2)
    {
        return OpPlus(symbol1, term2);
    }

    /// <summary>
    /// Operator + implmentation to concatenate <see cref="LiuipExpression"/> with implicit string conversion.
    /// </summary>
    /// <param name="term1">First string.</param>
    /// <param name="symbol2">Second string.</param>
    /// <returns>Concatenated instance.</returns>
    public static LiuipExpression operator +(LiuipExpression term1, NonTerminal symbol2)
    {
        return OpPlus(term1, symbol2);
    }

    /// <summary>
    /// Operator + implmentation to concatenate <see cref="LiuipExpression"/> with implicit string conversion.
    /// </summary>
    /// <param name="symbol1">First string.</param>
    /// <param name="term2">Second string.</param>
    /// <returns>Concatenated instance.</returns>
    public static LiuipExpression operator +(NonTerminal symbol1, LiuipExpression term2)
    {
        return OpPlus(symbol1, term2);
    }

    internal static LiuipExpression OpPlus(LiuipExpression term1, LiuipExpression term2)
    {
        // All terms of both operands are copied into a new instance; neither operand is changed.
        var result = new LiuipExpression(term1.terms[0]);
        result.terms.AddRange(term1.terms.GetRange(1, term1.terms.Count - 1));
        result.terms.AddRange(term2.terms);
        return result;
    }

    /// <summary>
    /// Returns null when there are no terms, or when optional is set and every term is a keyword.
    /// </summary>
    internal BnfExpression ToBnfExpression(bool optional)
    {
        BnfExpression result = null;

        if (optional)
        {
            // For terms a ":" b, the optional form is a | a ":" b: every prefix ending in a
            // non-keyword term becomes one alternative, so a pattern may stop after any qualifier
            // but never on punctuation.
            for (var i = 0; i < this.terms.Count; i++)
            {
                // Exact type match, so subclasses of KeyTerm still end a prefix.
                if (this.terms[i].GetType() == typeof(KeyTerm))
                {
                    continue;
                }

                var expression = new BnfExpression();
                for (var j = 0; j <= i; j++)
                {
                    expression = expression + this.terms[j];
                }

                if (result == null)
                {
                    result = expression;
                }
                else
                {
                    result = result | expression;
                }
            }
        }
        else
        {
            if (this.terms.Count > 0)
            {
                result = new BnfExpression();
                foreach (var bnfTerm in this.terms)
                {
                    result += bnfTerm;
                }
            }
        }

        return result;
    }
}
