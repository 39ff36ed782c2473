namespace Welvalia.Identity;

using System.Diagnostics.CodeAnalysis;
using Contracts;
using Irony.Interpreter.Ast;
using Irony.Parsing;

/// <summary>
/// Grammar for liuid and liuip structures.
/// </summary>
public class LiuidGrammar : GrammarBase
{
    /// <summary>
    /// The pattern allows zero characters, and the negative priority lets other terminals win when
    /// both match the same input.
    /// </summary>
    private readonly Terminal limitedString = new RegexBasedTerminal("limitedString", @"([a-z]|[A-Z]|[0-9]|_| |-|\.)*") { Priority = -10 };

    /// <summary>
    /// Initializes a new instance of the <see cref="LiuidGrammar"/> class.
    /// </summary>
    public LiuidGrammar()
        : this(new FixedLiuidDefintionProvider())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LiuidGrammar"/> class.
    /// </summary>
    /// <param name="definitionProvider">Custom grammar provider.</param>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Variable naming follows liuid/liuip documentation definition")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1312:Variable names should begin with lower-case letter", Justification = "Variable naming follows liuid/liuip documentation definition")]
    public LiuidGrammar(ILiuidDefinitionProvider definitionProvider)
    {
        // Every qualifier kind below accepts this literal as an alternative to its typed value.
        var stringLiteral = GrammarBase.WithNodeType<SharpValue>(new RegexBasedTerminal("#"));
        // The single-letter term names are the qualifier codes; the node type chosen for each
        // decides case sensitivity and the comparer used for ranges.
        var stringValue = new NonTerminal("s", typeof(CaseInsensitive<StringComparer>)) { Rule = stringLiteral | limitedString };
        var stringValueCaseSensitive = new NonTerminal("S", typeof(CaseSensitive<StringComparer>)) { Rule = stringLiteral | limitedString };
        var charValue = new NonTerminal("c", typeof(CaseInsensitive<DefaultAlphaComparer>)) { Rule = stringLiteral | Letters };
        var charValueCaseSensitive = new NonTerminal("C", typeof(CaseSensitive<DefaultAlphaComparer>)) { Rule = stringLiteral | Letters };
        var alphaNumValue = new NonTerminal("a", typeof(CaseInsensitive<DefaultAlphaComparer>)) { Rule = stringLiteral | AlphaNum };
        var alphaNumValueCaseSensitive = new NonTerminal("A", typeof(CaseSensitive<DefaultAlphaComparer>)) { Rule = stringLiteral | AlphaNum };
        // The decimal rule is transient, so its node type never appears in the tree; the matched
        // Integer or Pointfloat node is used directly.
        var decimalValue = new NonTerminal("d", typeof(StatementListNode)) { Rule = stringLiteral | Integer | Pointfloat };
        var revisionValue = new NonTerminal("N", typeof(CaseInsensitive<DefaultAlphaComparer>)) { Rule = stringLiteral | Revision };
        var revisionValueCaseSensitive = new NonTerminal("R", typeof(CaseInsensitive<PreferAlphaComparer>)) { Rule = stringLiteral | AlphaNum };

        // Punctuation marks do not participate in AST. Wa mark them as such allowing Irony remove these tokens from AST building.
        MarkPunctuation(":", "..");

        // Decimal values are treated as transient, and their child elements are inserted directly bypassing this node.
        MarkTransient(decimalValue, Integer);

        // Without this flag Irony builds only the parse tree and the Liuid and Liuip node types
        // are never instantiated.
        LanguageFlags = LanguageFlags.CreateAst;

        var liuid = new NonTerminal("liuid", typeof(Liuid));

        Root = liuid;

        foreach (var term in definitionProvider.GetLiuidDefinitions(stringValue, stringValueCaseSensitive, charValue, charValueCaseSensitive, alphaNumValue, alphaNumValueCaseSensitive, decimalValue, revisionValue, revisionValueCaseSensitive))
        {
            // Each definition becomes one alternative of the root rule; a definition without
            // qualifiers contributes its key name alone.
            AddOrTerminal(liuid, term.KeyName, term.Qualifiers?.ToBnfExpression(false), false);
        }
    }
}
