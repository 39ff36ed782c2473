/*
 * Turns the import text into a ParsedTipImport by reading it line by line, trimming each line and
 * classifying it. Header lines set the encoding, the languages or switch into the tip-link
 * section. Before that switch, lines are tip updates or new tips; after it, only tip links are
 * accepted. Any other line throws ImportException. After the last line, every new tip must have
 * been referenced by at least one link.
 */
using Welvalia.MsgFinder.Common.Exceptions;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    public class TipsParser : ITipsParser
    {
        public TipsParser(ParserHelper parserHelper)
        {
            ParserHelper = parserHelper;
        }

        public ParserHelper ParserHelper { get; }

        /// <summary>
        /// Both fields are shared by all ParseLine calls of one run and reset at the start of
        /// Parse, so one instance handles one parse at a time.
        /// </summary>
        private ParsedTipImport _import;
        private bool _inTipLinkSection;

        public ParsedTipImport Parse(ImportParameters importParameters, IImportLog log)
        {
            _import = new ParsedTipImport();
            _inTipLinkSection = false;
            using (var reader = new StringReader(importParameters.Content))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Lines are trimmed first, so leading or trailing whitespace never reaches the
                    // regular expressions.
                    ParseLine(line.Trim(), log);
                }
            }
            CheckAllNewTipsReferenced();
            return _import;
        }

        /// <summary>
        /// Each line in the import file is processed seperately.
        /// The method checks, if the line is a header line, or if it contains parsable information.
        /// Excepetion is thrown, if the line can't be parsed properly, or the information in the line is wrong.
        /// If the line contains information, the information is added to the "_import" object.
        /// </summary>
        private void ParseLine(string line, IImportLog log)
        {
            // Ignore empty lines.
            if (ParserHelper.CanBeIgnored(line))
                return;

            if (ParserHelper.ParseHeaderLine("!font", line, 2, log, parts => _import.Encoding = parts[1]))
                return;

            if (ParserHelper.ParseLanguage("!language", line, log, lanugage => _import.Language = lanugage))
                return;

            if (ParserHelper.ParseLanguage("!substitution_language", line, log, language => { _import.SubstitutionLanguage = language; }))
                return;

            // Switching is one-way: once "!tip-link" is seen, every later data line must be a tip
            // link.
            if (ParserHelper.ParseHeaderLine("!tip-link", line, 1, log, parts => _inTipLinkSection = true))
                return;

            if (!_inTipLinkSection)
            {
                if (ParseTipUpdate(line))
                    return;
                if (ParseNewTip(line))
                    return;
            }
            else
            {
                if (ParseTipLink(line))
                    return;
            }

            throw new ImportException("Unexpected line in import content: " + line);
        }

        private bool ParseTipUpdate(string line)
        {
            // The pattern is not anchored, so it matches anywhere in the line. Example: "v3 42
            // Check cable" gives version 3, id 42 and text "Check cable". The id must not start
            // with 0.
            var match = Regex.Match(line, @"v(?<version>\d+)\s+(?<id>([1-9]\d*))\s+(?<text>.+)");
            if (!match.Success)
                return false;

            var version = int.Parse(match.Groups["version"].Value);
            var id = int.Parse(match.Groups["id"].Value);
            var text = ParserHelper.ConvertSpecialCharacters(match.Groups["text"].Value);
            // A second update for the same tip id in one file is rejected rather than silently
            // overriding the first.
            if (_import.TipUpdates.Any(a => a.Id == id))
                throw new ImportException("Duplicate definition of tip: " + line);
            _import.TipUpdates.Add(new ParsedTipUpdate
            {
                Id = id,
                Version = version,
                Text = text
            });
            return true;
        }

        private bool ParseNewTip(string line)
        {
            // Example: "@1 7 Replace fuse" gives reference 1, tip type 7 and text "Replace fuse".
            // The tip type is checked against the database only later, by the importer.
            var match = Regex.Match(line, @"@(?<ref>\d+)\s+(?<type>(\d+))\s+(?<text>.+)");
            if (!match.Success)
                return false;

            var reference = int.Parse(match.Groups["ref"].Value);
            var type = int.Parse(match.Groups["type"].Value);
            var text = match.Groups["text"].Value;
            text = ParserHelper.ConvertSpecialCharacters(text);
            _import.NewTips.Add(new ParsedNewTip
            {
                Reference = reference,
                TipType = type,
                Text = text
            });
            return true;
        }

        private bool ParseTipLink(string line)
        {
            // Example: "Drive Motor 0x1A @1 2 Plant/Line1" gives group "Drive", subgroup "Motor",
            // a hex code, new-tip reference 1, priority 2 and path "Plant/Line1". A plain number
            // such as 42 in place of "@1" is a tip id, and "rm" in place of the priority marks a
            // removal.
            var match = Regex.Match(line,
                @"(?<group>\w+)\s+(?<subgroup>\w+)\s+(?<code>([1-9]\d*)|(0x[0-9A-Fa-f]+))\s+(@(?<tipRef>\d+)|(?<tipId>\d+))\s+((?<prio>\d+)|(?<remove>rm))\s+(?<tax>.+)");

            if (!match.Success)
                return false;

            var group = match.Groups["group"].Value;
            var subgroup = match.Groups["subgroup"].Value;
            var code = ParserHelper.ParseCode(match.Groups["code"].Value);
            var tipReference = ParserHelper.ParseOptionalNumber(match.Groups["tipRef"].Value);
            var tipId = ParserHelper.ParseOptionalNumber(match.Groups["tipId"].Value);
            var priority = ParserHelper.ParseOptionalNumber(match.Groups["prio"].Value);
            var remove = match.Groups["remove"].Value == "rm";
            var path = match.Groups["tax"].Value;

            _import.TipLinks.Add(new ParsedTipLink
            {
                Group = group,
                Subgroup = subgroup,
                Code = code,
                NewTipReference = tipReference != null ? GetNewTipByReference(tipReference.Value) : null,
                TipId = tipId,
                Priority = priority,
                Remove = remove,
                TaxonomyPath = path
            });
            return true;
        }

        private ParsedNewTip GetNewTipByReference(int tipReference)
        {
            var appropriateNewTip = _import.NewTips.SingleOrDefault(a => a.Reference == tipReference);
            if (appropriateNewTip == null)
                throw new ImportException($"The import file contains no tip with used reference '@{tipReference}'.");
            // Marking the tip here is what CheckAllNewTipsReferenced relies on after the last
            // line.
            appropriateNewTip.IsReferenced = true;
            return appropriateNewTip;
        }

        private void CheckAllNewTipsReferenced()
        {
            // Example: new tips @1 and @2 with links only to @1 throw an exception listing "2".
            var notReferencedRefs = _import.NewTips.Where(a => !a.IsReferenced).Select(a => a.Reference).ToList();
            if (notReferencedRefs.Any())
                throw new ImportException(
                    "The following new tips are not referenced in any tip link: "
                    + string.Join(", ", notReferencedRefs)
                    + ".");
        }
    }
}
