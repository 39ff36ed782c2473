namespace Welvalia.Identity
{
    using System.Diagnostics.CodeAnalysis;
    using Irony.Parsing;
    using Irony.Ast;
    using Irony.Parsing.Construction;
    using Irony.Interpreter.Ast;
    using JetBrains.Annotations;

    /// <summary>
    /// Defines a readable Grammar
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Variable naming follows liuid/liuip documentation definition")]
    public class GrammarBase : Grammar
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GrammarBase"/> class.
        /// </summary>
        protected GrammarBase()
            : base(true)
        {
            // Decimalinteger has no prefix, so the h, o and b prefixes keep the alternatives
            // apart; a token such as "h1" cannot be read as a plain decimal.
            this.Integer.Rule = this.Decimalinteger | this.Octinteger | this.Hexinteger | this.Binary;
        }

        /// <summary>
        /// Gets alphanum expression ([a-z]|[A-Z]|[0-9])+
        /// </summary>
        protected Terminal AlphaNum { get; } = new RegexBasedTerminal("alphanum", "([a-z]|[A-Z]|[0-9])+");

        /// <summary>
        /// Gets binary value expression b[01]+
        /// </summary>
        protected Terminal Binary { get; } = WithNodeType<DecimalValue>(new RegexBasedTerminal("binary", "b[01]+", "b"));

        /// <summary>
        /// Gets decimal value expression ([0-9]+)
        /// /// </summary>
        protected Terminal Decimalinteger { get; } = WithNodeType<DecimalValue>(new RegexBasedTerminal("decimal", "([0-9]+)"));

        /// <summary>
        /// Gets hex value expression h[0-9a-fA-F]+
        /// </summary>
        protected Terminal Hexinteger { get; } = WithNodeType<DecimalValue>(new RegexBasedTerminal("hexinteger", "h[0-9a-fA-F]+"));

        /// <summary>
        /// Gets an identifier value expression
        /// </summary>
        protected Terminal Identifier { get; } = new RegexBasedTerminal("identifier", "[a-zA-Z]([a-zA-Z]|[0-9]|_)+");

        /// <summary>
        /// Gets an integer nonterminal
        /// </summary>
        protected NonTerminal Integer { get; } = new NonTerminal("integer", typeof(StatementListNode));

        /// <summary>
        /// Gets letter expression
        /// </summary>
        protected Terminal Letters { get; } = new RegexBasedTerminal("letters", "[A-Za-z]+");

        /// <summary>
        /// Gets octal value expression (o[0-7]+)
        /// </summary>
        protected Terminal Octinteger { get; } = WithNodeType<DecimalValue>(new RegexBasedTerminal("octinteger", "(o[0-7]+)"));

        /// <summary>
        /// Gets the decimal value expression ([0-9]*\.[0-9]+)|([0-9]+\.(?!\.))
        /// </summary>
        protected Terminal Pointfloat { get; } = WithNodeType<DecimalValue>(new RegexBasedTerminal("pointfloat", "([0-9]*\\.[0-9]+)|([0-9]+\\.(?!\\.))"));

        /// <summary>
        /// Gets revision expression
        /// </summary>
        protected Terminal Revision { get; } = new RegexBasedTerminal("revision", "[1-9][0-9]*[a-zA-Z]");

        /// <inheritdoc />
        public override void BuildAst(LanguageData language, ParseTree parseTree)
        {
            // In this way we can set the ast type of NonTerminal and every child Node is of the default type
            if (!this.LanguageFlags.IsSet(LanguageFlags.CreateAst))
            {
                // Without the CreateAst flag no AST is built and the parse tree is left as it is.
                return;
            }

            // Any terminal or nonterminal without its own node type becomes a StringValue, which
            // is what ChildValidatable expects as its first child.
            var astBuilder = new AstBuilder(new AstContext(language) { DefaultNodeType = typeof(StringValue) });
            astBuilder.BuildAst(parseTree);
        }

        /// <summary>
        /// Sets the nodetype for the provided terminal.
        /// </summary>
        /// <typeparam name="TNodeType">
        /// The nodetype
        /// </typeparam>
        /// <param name="terminal">
        /// The terminal
        /// </param>
        /// <returns>
        /// The terminal in question
        /// </returns>
        protected static Terminal WithNodeType<TNodeType>(Terminal terminal)
        {
            // Changes the terminal in place and returns the same instance, so it can wrap a
            // terminal inside a property initializer.
            terminal.AstConfig.NodeType = typeof(TNodeType);
            return terminal;
        }

        /// <summary>
        /// Adds a rule to a non terminal which matches the keyName in case of a grammar. If a termIdentBny is provided
        /// and not null, the rule will match keyname:termIdentAny. If optional is set to true, rule will match either
        /// keyName or keyName:termIdentAny.
        /// </summary>
        /// <param name="ident">
        /// The ident.
        /// </param>
        /// <param name="keyName">
        /// The key name expression.
        /// </param>
        /// <param name="qualifiers">
        /// The qualifiers.
        /// </param>
        /// <param name="optional">
        /// The optional appendix.
        /// </param>
        protected void AddOrTerminal(NonTerminal ident, BnfExpression keyName, [CanBeNull] BnfExpression qualifiers, bool optional = false)
        {
            // The keyName expression's text also serves as the nonterminal name, and the qualifier
            // nonterminal adds "Qualifiers" to it; two calls with the same key text therefore
            // create nonterminals with equal names.
            var keyNameTerminal = new NonTerminal(keyName.ToString(), typeof(KeyName))
            {
                Rule = keyName
            };

            BnfExpression tmp;
            if (qualifiers != null)
            {
                var qualifiersTerminal = new NonTerminal($"{keyName}Qualifiers", typeof(StatementListNode))
                {
                    Rule = qualifiers
                };

                // The ":" literal separates key and qualifiers, e.g. "sculi:12" for the key sculi
                // with one D qualifier.
                tmp = keyNameTerminal + ":" + qualifiersTerminal;

                if (optional)
                {
                    // With optional set, the bare key is accepted as well as the qualified form;
                    // optional has no effect without qualifiers.
                    tmp = tmp | keyNameTerminal;
                }
            }
            else
            {
                tmp = keyNameTerminal;
            }

            if (ident.Rule == null)
            {
                ident.Rule = tmp;
            }
            else
            {
                // Each call adds an alternative to the existing rule, so calling it once per
                // definition builds one rule that accepts any listed identifier format.
                ident.Rule = ident.Rule | tmp;
            }
        }
    }
}
