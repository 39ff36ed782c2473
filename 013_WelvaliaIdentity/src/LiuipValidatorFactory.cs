/*
 * Builds validators that compare identifier strings against pattern strings, using two Irony
 * parsers created from the same definition provider. One side is parsed once when a validator is
 * requested. The returned function then parses the other side on each call and asks the Liuip node
 * whether the Liuid node matches. A failed parse on either side makes the validator return false
 * rather than throw. ExtractLiuip separately pulls a pattern out of a larger string with a regular
 * expression supplied by the caller.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Irony.Parsing;
using JetBrains.Annotations;
using Welvalia.Aspects;
using Welvalia.Identity.Contracts;

namespace Welvalia.Identity
{
    [UsedImplicitly]
    [Initialize]
    public class LiuipValidatorFactory : ILiuipValidatorFactory
    {
        private readonly Parser liuidParser;
        private readonly Parser liuipParser;

        public LiuipValidatorFactory()
            : this(new FixedLiuidDefintionProvider())
        {
        }

        /// <summary>
        /// Both grammars are built from the same provider, so the pattern and identifier parsers
        /// share one set of definitions.
        /// </summary>
        public LiuipValidatorFactory(ILiuidDefinitionProvider definitionProvider)
        {
            var liuipGrammar = new LiuipGrammar(definitionProvider);
            this.liuipParser = new Parser(liuipGrammar);
            var liuidGrammar = new LiuidGrammar(definitionProvider);
            this.liuidParser = new Parser(liuidGrammar);
        }

        /// <summary>
        /// Returns null when the expression does not match. When the match has capture groups,
        /// groups 1 onward are joined in order and group 0, the whole match, is skipped:
        /// "(\w+)-(\d+)" on "ab-12" gives "ab12". Without groups, the whole match is returned.
        /// </summary>
        public string ExtractLiuip(string liuid, System.Text.RegularExpressions.Regex extractionExpression)
        {
            string extractedLiuip = null;
            var m = extractionExpression.Match(liuid);
            if (m.Success)
            {
                if (m.Groups.Count > 1)
                {
                    var liuipBuilder = new StringBuilder();
                    for (var i = 1; i < m.Groups.Count; i++)
                    {
                        liuipBuilder.Append(m.Groups[i].Value);
                    }

                    extractedLiuip = liuipBuilder.ToString();
                }
                else
                {
                    extractedLiuip = m.Value;
                }
            }

            return extractedLiuip;
        }

        public Func<string, bool> GetLiuidValidator(string liuip)
        {
            // The pattern is parsed only once, here. A null root means the parse failed, and the
            // returned validator then rejects every input.
            var parseTree = this.liuipParser.Parse(liuip);
            if (parseTree.Root == null)
            {
                return liuid => false;
            }

            var liuipNode = (Liuip)parseTree.Root.AstNode;
            return (liuid) =>
            {
                // Each call parses the identifier anew with the shared parser.
                var pt = this.liuidParser.Parse(liuid);
                if (pt.Root == null)
                {
                    return false;
                }

                var liuidNode = (Liuid)pt.Root.AstNode;
                return liuipNode.IsValid(liuidNode);
            };
        }

        public Func<string, bool> GetLiuipValidator(string liuid)
        {
            // Works like GetLiuidValidator with the sides swapped: the identifier is fixed and
            // each call parses a candidate pattern, still calling IsValid on the pattern node.
            var parseTree = this.liuidParser.Parse(liuid);
            if (parseTree.Root == null)
            {
                return liuip => false;
            }

            var liuidNode = (Liuid)parseTree.Root.AstNode;
            return (liuip) =>
            {
                var pt = this.liuipParser.Parse(liuip);
                if (pt.Root == null)
                {
                    return false;
                }

                var patternNode = (Liuip)pt.Root.AstNode;
                return patternNode.IsValid(liuidNode);
            };
        }
    }
}
