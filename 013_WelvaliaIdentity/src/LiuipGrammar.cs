/*
 * Defines an Irony grammar for pattern strings. Each root alternative comes from a definition
 * supplied by an ILiuidDefinitionProvider, and each qualifier value is either a braced regular
 * expression or a comma-separated list of ranges. Rules are built bottom-up in nine parallel
 * families that differ only in the token they accept and the AST node type they produce: literal,
 * qualifier value, range definition, comparison, range, range list and top-level value. The
 * grammar is set to create AST nodes, so a successful parse yields a Liuip node at the root.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Irony.Interpreter.Ast;
using Irony.Parsing;
using Welvalia.Identity.Contracts;

namespace Welvalia.Identity
{
    internal class LiuipGrammar : GrammarBase
    {
        /// <summary>
        /// Shared by the two string literal rules below, which accept the same text but produce
        /// different AST node types.
        /// </summary>
        private readonly Terminal limitedString;

        /// <summary>
        /// Uses the fixed definition provider, so the root alternatives come from that provider's
        /// definitions.
        /// </summary>
        public LiuipGrammar()
            : this(new FixedLiuidDefintionProvider())
        {
        }

        /// <summary>
        /// Builds every rule before reading the definitions, because the provider receives the nine
        /// top-level value nonterminals and builds its qualifiers from them. The AST node type
        /// given to each NonTerminal decides what object a successful parse creates for it.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "Variable naming follows liuid/liuip documentation definition")]
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1312:Variable names should begin with lower-case letter",
            Justification = "Variable naming follows liuid/liuip documentation definition")]
        public LiuipGrammar(ILiuidDefinitionProvider definitionProvider)
        {
            // Accepts letters, digits, underscore, space, hyphen and single dots. A dot followed
            // by another dot is excluded, so the range operator is left for its own token: for
            // "1.0..2.5" the match stops at "1.0", and "..", then "2.5", follow.
            this.limitedString = new RegexBasedTerminal("limitedString", @"([a-z]|[A-Z]|[0-9]|_| |-|\.(?!\.))+");
            // Matches a brace-delimited body with no closing brace inside, such as "{abc}"; the
            // braces are part of the token text.
            var regularExpression = new RegexBasedTerminal("regularexpression", @"{[^}]*}");
            var regexLiuip = new NonTerminal("regex", typeof(Regex)) { Rule = regularExpression };
            // literals and literalS match the same text, and only the node type (case-insensitive
            // or case-sensitive comparison) tells them apart. The same holds for literalc and
            // literalC, which read letters, and for literala and literalA, which read
            // alphanumerics.
            var literals = new NonTerminal("literals", typeof(CaseInsensitive<StringComparer>)) { Rule = this.limitedString };
            var literalS = new NonTerminal("literalS", typeof(CaseSensitive<StringComparer>)) { Rule = this.limitedString };
            var literalc = new NonTerminal("literalc", typeof(CaseInsensitive<DefaultAlphaComparer>)) { Rule = this.Letters };
            var literalC = new NonTerminal("literalC", typeof(CaseSensitive<DefaultAlphaComparer>)) { Rule = this.Letters };
            var literala = new NonTerminal("literala", typeof(CaseInsensitive<DefaultAlphaComparer>)) { Rule = this.AlphaNum };
            var literalA = new NonTerminal("literalA", typeof(CaseSensitive<DefaultAlphaComparer>)) { Rule = this.AlphaNum };
            // Accepts an integer or a point float from the base grammar. This rule is marked
            // transient below, so it adds no AST node of its own.
            var literald = new NonTerminal("literald", typeof(StatementListNode)) { Rule = this.Integer | this.Pointfloat };
            // literalN reads the base grammar's revision token, and literalR reads alphanumerics
            // with a different comparer than literala.
            var literalN = new NonTerminal("literalN", typeof(CaseInsensitive<DefaultAlphaComparer>)) { Rule = this.Revision };
            var literalR = new NonTerminal("literalR", typeof(CaseInsensitive<PreferAlphaComparer>)) { Rule = this.AlphaNum };

            // Each qualifier value rule wraps exactly one literal. All of them are transient, so
            // they add no AST level of their own.
            var qualifierValues = new NonTerminal("qualifierValues", typeof(StatementListNode)) { Rule = literals };
            var qualifierValueS = new NonTerminal("qualifierValueS", typeof(StatementListNode)) { Rule = literalS };
            var qualifierValuec = new NonTerminal("qualifierValuec", typeof(StatementListNode)) { Rule = literalc };
            var qualifierValueC = new NonTerminal("qualifierValueC", typeof(StatementListNode)) { Rule = literalC };
            var qualifierValuea = new NonTerminal("qualifierValuea", typeof(StatementListNode)) { Rule = literala };
            var qualifierValueA = new NonTerminal("qualifierValueA", typeof(StatementListNode)) { Rule = literalA };
            var qualifierValued = new NonTerminal("qualifierValued", typeof(StatementListNode)) { Rule = literald };
            var qualifierValueN = new NonTerminal("qualifierValueN", typeof(StatementListNode)) { Rule = literalN };
            var qualifierValueR = new NonTerminal("qualifierValueR", typeof(StatementListNode)) { Rule = literalR };

            // Priority 10 makes the scanner prefer ".." when another terminal could also match at
            // the same position.
            var rangeToTerm = this.ToTerm("..");
            rangeToTerm.Priority = 10;
            // A range definition is value, "..", value, with both ends from the same family.
            // Because ".." is punctuation it is dropped, so the RangeDefinition node gets only the
            // two values: "1..5" yields children 1 and 5.
            var rangeDefinitions = new NonTerminal("rangeDefinitions", typeof(RangeDefinition)) { Rule = qualifierValues + rangeToTerm + qualifierValues };
            var rangeDefinitionS = new NonTerminal("rangeDefinitionS", typeof(RangeDefinition)) { Rule = qualifierValueS + rangeToTerm + qualifierValueS };
            var rangeDefinitionc = new NonTerminal("rangeDefinitionc", typeof(RangeDefinition)) { Rule = qualifierValuec + rangeToTerm + qualifierValuec };
            var rangeDefinitionC = new NonTerminal("rangeDefinitionC", typeof(RangeDefinition)) { Rule = qualifierValueC + rangeToTerm + qualifierValueC };
            var rangeDefinitiona = new NonTerminal("rangeDefinitiona", typeof(RangeDefinition)) { Rule = qualifierValuea + rangeToTerm + qualifierValuea };
            var rangeDefinitionA = new NonTerminal("rangeDefinitionA", typeof(RangeDefinition)) { Rule = qualifierValueA + rangeToTerm + qualifierValueA };
            var rangeDefinitiond = new NonTerminal("rangeDefinitiond", typeof(RangeDefinition)) { Rule = qualifierValued + rangeToTerm + qualifierValued };
            var rangeDefinitionN = new NonTerminal("rangeDefinitionN", typeof(RangeDefinition)) { Rule = qualifierValueN + rangeToTerm + qualifierValueN };
            var rangeDefinitionR = new NonTerminal("rangeDefinitionR", typeof(RangeDefinition)) { Rule = qualifierValueR + rangeToTerm + qualifierValueR };

            // Two-character operators come first in the alternation, so "<=" is read whole rather
            // than as "<" followed by "=".
            var comparisonTerm = new RegexBasedTerminal("comparisonOperator", @"<=|>=|<|>|=");
            // A comparison is one operator followed by a single value, such as ">=10". No range or
            // list may follow the operator.
            var comparisons = new NonTerminal("comparisions", typeof(Comparison)) { Rule = comparisonTerm + qualifierValues };
            var comparisionS = new NonTerminal("comparisionS", typeof(Comparison)) { Rule = comparisonTerm + qualifierValueS };
            var comparisionc = new NonTerminal("comparisionc", typeof(Comparison)) { Rule = comparisonTerm + qualifierValuec };
            var comparisionC = new NonTerminal("comparisionC", typeof(Comparison)) { Rule = comparisonTerm + qualifierValueC };
            var comparisiona = new NonTerminal("comparisiona", typeof(Comparison)) { Rule = comparisonTerm + qualifierValuea };
            var comparisionA = new NonTerminal("comparisionA", typeof(Comparison)) { Rule = comparisonTerm + qualifierValueA };
            var comparisiond = new NonTerminal("comparisiond", typeof(Comparison)) { Rule = comparisonTerm + qualifierValued };
            var comparisionN = new NonTerminal("comparisionN", typeof(Comparison)) { Rule = comparisonTerm + qualifierValueN };
            var comparisionR = new NonTerminal("comparisionR", typeof(Comparison)) { Rule = comparisonTerm + qualifierValueR };

            // A literal star becomes a StarValue node.
            var anyTerm = new RegexBasedTerminal(@"\*") { AstConfig = { NodeType = typeof(StarValue) } };
            // Zero-width lookahead: it matches just before a colon without consuming it, so the
            // colon stays in the input for whatever follows.
            var colonTerm = new RegexBasedTerminal("(?=(:))");
            // An empty value, with nothing before the next colon or the end of input, yields the
            // same StarValue node type as "*".
            var emptyTerm = new NonTerminal("empty", typeof(StarValue)) { Rule = colonTerm | this.Eof };
            // Each range takes one of five forms: empty, star, a..b, a single value, or a
            // comparison. The range rules are transient, so the node of the chosen form is what
            // the list receives.
            var ranges = new NonTerminal("ranges", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitions | qualifierValues | comparisons };
            var rangeS = new NonTerminal("rangeS", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitionS | qualifierValueS | comparisionS };
            var rangec = new NonTerminal("rangec", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitionc | qualifierValuec | comparisionc };
            var rangeC = new NonTerminal("rangeC", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitionC | qualifierValueC | comparisionC };
            var rangea = new NonTerminal("rangea", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitiona | qualifierValuea | comparisiona };
            var rangeA = new NonTerminal("rangeA", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitionA | qualifierValueA | comparisionA };
            var ranged = new NonTerminal("ranged", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitiond | qualifierValued | comparisiond };
            var rangeN = new NonTerminal("rangeN", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitionN | qualifierValueN | comparisionN };
            var rangeR = new NonTerminal("rangeR", typeof(StatementListNode)) { Rule = emptyTerm | anyTerm | rangeDefinitionR | qualifierValueR | comparisionR };

            var rangeLists = new NonTerminal("rangeLists", typeof(RangeList));
            // One or more ranges separated by commas, collected into a RangeList. For example,
            // "1..3,5,>=10" gives three entries: a RangeDefinition, a value and a Comparison.
            rangeLists.Rule = this.MakePlusRule(rangeLists, this.ToTerm(","), ranges);
            var rangeListS = new NonTerminal("rangeListS", typeof(RangeList));
            rangeListS.Rule = this.MakePlusRule(rangeListS, this.ToTerm(","), rangeS);
            var rangeListc = new NonTerminal("rangeListc", typeof(RangeList));
            rangeListc.Rule = this.MakePlusRule(rangeListc, this.ToTerm(","), rangec);
            var rangeListC = new NonTerminal("rangeListC", typeof(RangeList));
            rangeListC.Rule = this.MakePlusRule(rangeListC, this.ToTerm(","), rangeC);
            var rangeLista = new NonTerminal("rangeLista", typeof(RangeList));
            rangeLista.Rule = this.MakePlusRule(rangeLista, this.ToTerm(","), rangea);
            var rangeListA = new NonTerminal("rangeListA", typeof(RangeList));
            rangeListA.Rule = this.MakePlusRule(rangeListA, this.ToTerm(","), rangeA);
            var rangeListd = new NonTerminal("rangeListd", typeof(RangeList));
            rangeListd.Rule = this.MakePlusRule(rangeListd, this.ToTerm(","), ranged);
            var rangeListN = new NonTerminal("rangeListN", typeof(RangeList));
            rangeListN.Rule = this.MakePlusRule(rangeListN, this.ToTerm(","), rangeN);
            var rangeListR = new NonTerminal("rangeListR", typeof(RangeList));
            rangeListR.Rule = this.MakePlusRule(rangeListR, this.ToTerm(","), rangeR);

            // Each top-level value is either a braced regular expression or a range list of its
            // own family. These nine nonterminals are what the definition provider receives.
            var unrestricted = new NonTerminal("s", typeof(StatementListNode)) { Rule = regexLiuip | rangeLists };
            var unrestrictedValue = new NonTerminal("S", typeof(StatementListNode)) { Rule = regexLiuip | rangeListS };
            var mandatoryCaseInsensitive = new NonTerminal("c", typeof(StatementListNode)) { Rule = regexLiuip | rangeListc };
            var optionalCaseInsensitive = new NonTerminal("C", typeof(StatementListNode)) { Rule = regexLiuip | rangeListC };
            var mandatoryAlphanumeric = new NonTerminal("a", typeof(StatementListNode)) { Rule = regexLiuip | rangeLista };
            var optionalAlphanumeric = new NonTerminal("A", typeof(StatementListNode)) { Rule = regexLiuip | rangeListA };
            var mandatoryInteger = new NonTerminal("d", typeof(StatementListNode)) { Rule = regexLiuip | rangeListd };
            var optionalIntegerHex = new NonTerminal("N", typeof(StatementListNode)) { Rule = regexLiuip | rangeListN };
            var optionalFloat = new NonTerminal("R", typeof(StatementListNode)) { Rule = regexLiuip | rangeListR };

            // Colons and range dots carry no value, so they are left out of the AST.
            this.MarkPunctuation(":", "..");
            // Transient nonterminals are replaced in the AST by their child. As a result, node
            // types such as RangeList, RangeDefinition, Comparison, Regex and the literal
            // comparers sit directly under their parents.
            this.MarkTransient(
                unrestricted,
                unrestrictedValue,
                mandatoryCaseInsensitive,
                optionalCaseInsensitive,
                mandatoryAlphanumeric,
                optionalAlphanumeric,
                literald,
                optionalIntegerHex,
                optionalFloat,
                mandatoryInteger,
                qualifierValues,
                qualifierValueS,
                qualifierValuec,
                qualifierValueC,
                qualifierValuea,
                qualifierValueA,
                qualifierValued,
                qualifierValueN,
                qualifierValueR,
                ranges,
                rangeS,
                rangec,
                rangeC,
                rangea,
                rangeA,
                ranged,
                rangeN,
                rangeR,
                this.Integer);

            // This flag makes the parser create the AST node types given above; the validator
            // factory reads the root node as a Liuip.
            this.LanguageFlags = LanguageFlags.CreateAst;
            var liuip = new NonTerminal("liuip", typeof(Liuip));

            this.Root = liuip;
            // The provider gets the nine value nonterminals in a fixed order and returns the
            // definitions that make up the root's alternatives.
            var liuidDefintions = definitionProvider.GetLiuidDefinitions(unrestricted, unrestrictedValue, mandatoryCaseInsensitive, optionalCaseInsensitive, mandatoryAlphanumeric, optionalAlphanumeric, mandatoryInteger, optionalIntegerHex, optionalFloat);
            foreach (var key in liuidDefintions)
            {
                // A definition without qualifiers passes null through the null-conditional
                // operator. Otherwise its qualifiers become a BNF expression over the value
                // nonterminals.
                var qualifiers = key.Qualifiers?.ToBnfExpression(true);
                // Adds one alternative to the root, built from this key name and its qualifier
                // expression.
                this.AddOrTerminal(liuip, key.KeyName, qualifiers, true);
            }
        }
    }
}
