/*
 * Holds what the parser reads from one import file: header values, the key-to-path tables for
 * LIUIDs and components, and the message types in file order.
 */
using System.Collections.Generic;

namespace Welvalia.MsgFinder.API.Services.Import.Importers.Messages
{
    public class ParsedMessageImport
    {
        public string Version { get; set; }
        public string Encoding { get; set; }
        public string Language { get; set; }
        public string SubstitutionLanguage { get; set; }
        public List<ParsedMessageType> MessageTypes { get; set; }
        public Dictionary<string, string> Liuids { get; set; }
        public Dictionary<string, string> Components { get; set; }

        /// <summary>
        /// Collections start empty so the parser can add to them directly.
        /// </summary>
        public ParsedMessageImport()
        {
            MessageTypes = new List<ParsedMessageType>();
            Liuids = new Dictionary<string, string>();
            Components = new Dictionary<string, string>();
        }
    }
}
