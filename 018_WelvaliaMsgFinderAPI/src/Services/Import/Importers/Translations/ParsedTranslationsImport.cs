/*
 * Holds one parsed translation file: the source and target locale strings, later resolved through
 * GetLanguage, plus the message and tip entries. The constructor creates both lists, so they start
 * empty rather than null.
 */
using System.Collections.Generic;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Translations
{
    public class ParsedTranslationsImport
    {
        public string SourceLanguage { get; set; }
        public string TargetLanguage { get; set; }

        public List<ParsedTipText> ParsedTipTexts { get; set; }
        public List<ParsedMessageText> ParsedMessageTexts { get; set; }

        public ParsedTranslationsImport()
        {
            ParsedTipTexts = new List<ParsedTipText>();
            ParsedMessageTexts = new List<ParsedMessageText>();
        }
    }
}
