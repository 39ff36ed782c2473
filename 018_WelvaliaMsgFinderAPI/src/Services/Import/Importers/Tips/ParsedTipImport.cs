/*
 * Holds one parsed tip import file: its encoding and language settings plus the lists of tip
 * updates, new tips and tip links read from it.
 */
using System.Collections.Generic;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    /// <summary>
    /// Represents data to be updated from a tip import file.
    /// </summary>
    public class ParsedTipImport
    {
        public string Encoding { get; set; }
        public string Language { get; set; }
        public string SubstitutionLanguage { get; set; }

        public List<ParsedTipUpdate> TipUpdates { get; set; }
        public List<ParsedNewTip> NewTips { get; set; }
        public List<ParsedTipLink> TipLinks { get; set; }

        /// <summary>
        /// All three lists start empty, so a parser can add to them at once, and a file with no
        /// entries of a kind gives an empty list, not null.
        /// </summary>
        public ParsedTipImport()
        {
            TipUpdates = new List<ParsedTipUpdate>();
            NewTips = new List<ParsedNewTip>();
            TipLinks = new List<ParsedTipLink>();
        }
    }
}
