/*
 * Supplies a fixed list of nine LiuidDefinition entries, each pairing a KeyName with an optional
 * qualifier pattern. The patterns are built from grammar nonterminals that the caller passes in,
 * joined with ":" separators. The caller must therefore create those nonterminals before calling
 * GetLiuidDefinitions. A new list is built on every call.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Irony.Interpreter.Ast;
using Irony.Parsing;
using Welvalia.Contracts.Attribute;
using Welvalia.Identity.Contracts;

namespace Welvalia.Identity
{
    [RegisterAsSingleton(typeof(ILiuidDefinitionProvider))]
    public class FixedLiuidDefintionProvider : ILiuidDefinitionProvider
    {
        /// <summary>
        /// Single-term patterns such as sculi and lidis assign a nonterminal directly. offline and
        /// master4 set no Qualifiers at all. Object.Ref is four s fields followed by one S, and
        /// Lioba is four D fields.
        /// </summary>
        [SuppressMessage(
        "StyleCop.CSharp.NamingRules",
        "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
        Justification = "Variable naming follows liuid/liuip documentation definition")]
        public List<LiuidDefinition> GetLiuidDefinitions(NonTerminal s, NonTerminal S, NonTerminal c, NonTerminal C, NonTerminal a, NonTerminal A, NonTerminal D, NonTerminal N, NonTerminal R)
            => new List<LiuidDefinition>
            {
                new LiuidDefinition
                {
                    // The leading cast gives the start of each chain the type LiuipExpression, so
                    // every following + resolves against that type. This key expects twelve
                    // colon-separated fields: s, then nine D, then R, then D. PME1.ID has ten
                    // fields and PME1.ID2 has twelve.
                    KeyName = "lmb.motorecu",
                    Qualifiers = (LiuipExpression)s + ":" + D + ":" + D + ":" + D + ":" + D + ":" + D + ":" + D + ":" + D + ":" + D + ":" + D + ":" + R + ":" + D
                },
                new LiuidDefinition
                {
                    KeyName = "PME1.ID",
                    Qualifiers = (LiuipExpression)s + ":" + s + ":" + s + ":" + D + ":" + s + ":" + s + ":" + D + ":" + D + ":" + s + ":" + s
                },
                new LiuidDefinition
                {
                    KeyName = "PME1.ID2",
                    Qualifiers = (LiuipExpression)s + ":" + s + ":" + s + ":" + s + ":" + s + ":" + D + ":" + s + ":" + s + ":" + D + ":" + D + ":" + s + ":" + s
                },
                new LiuidDefinition
                {
                    KeyName = "sculi",
                    Qualifiers = D
                },
                new LiuidDefinition
                {
                    KeyName = "offline"
                },
                new LiuidDefinition
                {
                    KeyName = "master4"
                },
                new LiuidDefinition
                {
                    KeyName = "lidis",
                    Qualifiers = S
                },
                new LiuidDefinition
                {
                    KeyName = "Object.Ref",
                    Qualifiers = (LiuipExpression)s + ":" + s + ":" + s + ":" + s + ":" + S
                },
                new LiuidDefinition
                {
                    KeyName = "Lioba",
                    Qualifiers = (LiuipExpression)D + ":" + D + ":" + D + ":" + D
                },
            };
    }
}
