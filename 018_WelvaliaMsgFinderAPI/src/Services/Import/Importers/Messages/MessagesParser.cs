/*
 * Turns import text into a ParsedMessageImport by reading it line by line. Header lines set the
 * version, font, languages and the LIUID/component key-to-path tables, group and subgroup lines
 * set the current section, and message lines add activation or deactivation texts to message
 * types. The fields _currentGroup, _currentSubgroup and _currentMessageType carry section context
 * from one line to the next, so headers and section lines must come before the lines that use
 * them. A line that fits no rule throws ImportException.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Welvalia.MsgFinder.Common.Exceptions;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Messages
{
    public class MessagesParser : IMessagesParser
    {
        public ParserHelper ParserHelper { get; set; }

        public MessagesParser(ParserHelper parserHelper)
        {
            ParserHelper = parserHelper;
        }

        public ParsedMessageImport Parse(ImportParameters importParameters, IImportLog log)
        {
            // A fresh result object is created for each Parse call and filled by ParseLine through
            // the shared field.
            _import = new ParsedMessageImport();

            using (var reader = new System.IO.StringReader(importParameters.Content))
            {
                var line = reader.ReadLine();
                while (line != null)
                {
                    // Lines are trimmed before matching, so leading and trailing whitespace is
                    // ignored.
                    ParseLine(line.Trim(), log);
                    line = reader.ReadLine();
                }
            }

            return _import;
        }

        private void ParseLine(string line, IImportLog log)
        {
            // The checks run in order, and the first one that handles the line returns; only a
            // line that no check accepts reaches the exception.
            if (ParserHelper.CanBeIgnored(line)) { return; }
            if (ParserHelper.ParseHeaderLine("!version", line, 2, log, parts => { _import.Version = parts[1]; })) { return; }
            if (ParserHelper.ParseHeaderLine("!font", line, 2, log, parts => { _import.Encoding = parts[1]; })) { return; }
            if (ParserHelper.ParseLanguage("!language", line, log, language => { _import.Language = language; })) { return; }
            if (ParserHelper.ParseLanguage("!substitution_language", line, log, language => { _import.SubstitutionLanguage = language; })) { return; }
            // Registers a key such as L1 with its path for later references; a repeated key makes
            // Dictionary.Add throw ArgumentException.
            if (ParserHelper.ParseHeaderLine("!liuid", line, 3, log, parts => { _import.Liuids.Add(parts[1], parts[2]); })) { return; }
            if (ParserHelper.ParseHeaderLine("!component", line, 3, log, parts => { _import.Components.Add(parts[1], parts[2]); })) { return; }
            // A new group clears the subgroup and the current message type, so message lines need
            // a following !subgroup line, and a deactivation text cannot follow across sections.
            if (ParserHelper.ParseHeaderLine("!group", line, 2, log, parts => { _currentGroup = parts[1]; _currentSubgroup = null; _currentMessageType = null; })) { return; }
            if (ParserHelper.ParseHeaderLine("!subgroup", line, 2, log, parts => { _currentSubgroup = parts[1]; _currentMessageType = null; })) { return; }
            if (ParseMessageText(line)) { return; }
            throw new ImportException("Unexpected line in import content: " + line);
        }

        private bool ParseMessageText(string line)
        {
            // Example: 'v3 0x1A+ (L1, L2-) (C1) Start text' gives version 3, code text 0x1A, type
            // '+', LIUID list 'L1, L2-', component list 'C1' and the text. Codes are either
            // decimal without a leading zero or hex with 0x, and both lists are optional.
            var messageTextMatch = Regex.Match(line, @"v(?<version>\d+)\s+(?<code>([1-9]\d*)|(0x[0-9A-Fa-f]+))(?<type>\+|\-)\s+(\((?<liuids>(L\d+-?)(\s*,\s*L\d+-?)*)\)\s+)?(\((?<components>(C\d+-?)(\s*,\s*C\d+-?)*)\)\s+)?(?<text>.+)");
            if (!messageTextMatch.Success) { return false; }
            var version = int.Parse(messageTextMatch.Groups["version"].Value);
            var codeAsString = messageTextMatch.Groups["code"].Value;
            var code = ParserHelper.ParseCode(codeAsString);
            var type = messageTextMatch.Groups["type"].Value;
            var messageText = ParserHelper.ConvertSpecialCharacters(messageTextMatch.Groups["text"].Value);

            // Checked after matching, so a well-formed message line outside a subgroup section
            // throws this error rather than being reported as unexpected.
            if (_currentGroup == null || _currentSubgroup == null)
            {
                throw new ImportException("The following message text definition that is not contained in a valid group/subgroup section: " + line);
            }

            if (type == "+")
            {
                if (string.IsNullOrWhiteSpace(messageText))
                {
                    throw new ImportException("The following activation message text definition does not have its mandatory text: " + line);
                }

                // Duplicates are detected per group, subgroup and code within this file only.
                if (_import.MessageTypes.Any(a => a.Group == _currentGroup && a.Subgroup == _currentSubgroup && a.Code == code))
                {
                    throw new ImportException("Duplicate definition of message type: " + line);
                }

                _currentMessageType = new ParsedMessageType {Version = version, Code = code, Group = _currentGroup, Subgroup = _currentSubgroup, ActivationText = messageText};
                if (messageTextMatch.Groups["liuids"] != null)
                {
                    // An unmatched optional group has an empty value, so splitting on commas and
                    // spaces yields no keys and an empty array.
                    var liuidKeys = messageTextMatch.Groups["liuids"].Value.Split(new[] { ',', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
                    _currentMessageType.Liuids = liuidKeys.Select(key => ParseTaxonomyReference(line, key, _import.Liuids)).ToArray();
                }

                if (messageTextMatch.Groups["components"] != null)
                {
                    var componentKeys = messageTextMatch.Groups["components"].Value.Split(new[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                    _currentMessageType.Components = componentKeys.Select(key => ParseTaxonomyReference(line, key, _import.Components)).ToArray();
                }

                _import.MessageTypes.Add(_currentMessageType);
            }
            else
            {
                // A deactivation line must follow its activation line with the same version and
                // code, and may appear only once; 'v3 0x1A- Stop text' after the example above
                // sets its deactivation text.
                if ((_currentMessageType == null) || (_currentMessageType.Version != version) || (_currentMessageType.Code != code) || (_currentMessageType.DeactivationText != null))
                {
                    throw new ImportException("Deactivation texts must directly follow the corresponding action text, the following line was unexpected: " + line);
                }

                _currentMessageType.DeactivationText = messageText;
            }

            return true;
        }

        /// <summary>
        /// A trailing hyphen marks the reference for removal, and all hyphens are stripped before
        /// the lookup, so 'L2-' looks up key L2 with Remove set. The key must already be registered
        /// by an earlier header line.
        /// </summary>
        private static ParsedTaxonomyReference ParseTaxonomyReference(string line, string liuidKey, System.Collections.Generic.Dictionary<string, string> registeredTaxonomyItems)
        {
            var remove = liuidKey.EndsWith("-");
            liuidKey = liuidKey.Replace("-", "");
            if (!registeredTaxonomyItems.ContainsKey(liuidKey))
            {
                throw new ImportException("Found reference to undefined LIUID: " + line);
            }

            return new ParsedTaxonomyReference { Path = registeredTaxonomyItems[liuidKey], Remove = remove };
        }

        private string _currentGroup;
        private ParsedMessageType _currentMessageType;
        private string _currentSubgroup;
        private ParsedMessageImport _import;
    }
}
