/*
 * Turns a condition string such as "\"1A\":hex|text,\"Motor\":group" into SearchCondition objects,
 * each holding a value and one or more possible search intentions. Parse rejects blank input and
 * input with no well-formed condition. It then extracts every quoted-value:intention-list match
 * and hands each one to ParseSingleCondition. That method splits the match at its last colon,
 * strips the quotes and looks up each intention name in a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welvalia.MsgFinder.API.Services.Search
{
    public class ConditionParser : IConditionParser
    {
        public SearchCondition[] Parse(string conditions)
        {
            if (string.IsNullOrWhiteSpace(conditions))
            {
                throw new ArgumentException("Empty conditions.");
            }

            // The pattern is not anchored, so this check passes whenever at least one well-formed
            // condition appears anywhere in the string.
            if (!Regex.IsMatch(conditions, @"(\""[^\""]+\""\:\w+(?:\|\w+)*)(?:,(\""[^\""]+\""\:\w+(?:\|\w+)*))*"))
            {
                throw new ArgumentException("Malformed condition string.");
            }

            // Each match is a quoted value of at least one character other than a double quote,
            // then a colon, then word tokens separated by "|".
            var matchCollection = Regex.Matches(conditions, @"(\""[^\""]+\""\:\w+(?:\|\w+)*)");
            return matchCollection.Cast<Match>().Select(match => ParseSingleCondition(match.Value)).ToArray();
        }

        /// <summary>
        /// The dictionary uses the default ordinal comparer, so intention names must match these
        /// lowercase keys exactly.
        /// </summary>
        private readonly Dictionary<string, SearchIntention> _searchIntentionMap = new Dictionary<string, SearchIntention>
        {
            { "group", SearchIntention.Group },
            { "subgroup", SearchIntention.Subgroup },
            { "language", SearchIntention.Language },
            { "hex", SearchIntention.HexCode },
            { "dec", SearchIntention.DecCode },
            { "text", SearchIntention.Text },
            { "liuid", SearchIntention.Liuid },
            { "component", SearchIntention.Component },
            { "define_name", SearchIntention.DefineName },
            { "prio", SearchIntention.Priority },
            { "type", SearchIntention.TipType },
            { "spn", SearchIntention.Spn },
            { "fmi", SearchIntention.Fmi },
            { "id", SearchIntention.Id },
        };

        private SearchCondition ParseSingleCondition(string conditionString)
        {
            // Splitting at the last colon keeps colons inside the value, because intention tokens
            // cannot contain one. For example, "\"a:b\":text" yields the value "a:b" and the
            // intention "text".
            var valueEnd = conditionString.LastIndexOf(':');
            var valuePart = conditionString.Substring(0, valueEnd);
            var intentionPart = conditionString.Substring(valueEnd + 1);
            var intentionStrings = intentionPart.Split(new[] { '|' });

            return new SearchCondition
            {
                Value = UnQuote(valuePart),
                PossibleIntentions = intentionStrings.Select(ParseIntentionString).ToArray(),
            };
        }

        private string UnQuote(string value)
        {
            value = value.Trim();
            if (value.StartsWith("\"") && value.EndsWith("\""))
            {
                value = value.Substring(1, value.Length - 2);
            }
            return value;
        }

        /// <summary>
        /// A token that is a valid word but not a key, such as "Text" or "foo", makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private SearchIntention ParseIntentionString(string intentionString)
        {
            return _searchIntentionMap[intentionString];
        }
    }
}
