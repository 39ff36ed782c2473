/*
 * One message type entry from an import file, with its texts and the taxonomy references to add or
 * remove.
 */
namespace Welvalia.MsgFinder.API.Services.Import.Importers.Messages
{
    public class ParsedMessageType
    {
        public int Version { get; set; }
        public long Code { get; set; }
        public string Group { get; set; }
        public string Subgroup { get; set; }
        public string ActivationText { get; set; }
        public string DeactivationText { get; set; }
        public ParsedTaxonomyReference[] Liuids { get; set; }
        public ParsedTaxonomyReference[] Components { get; set; }

        /// <summary>
        /// Used in log and error text; group G, subgroup S and code 26 give (G,S,26), with the code
        /// in decimal.
        /// </summary>
        public string Identifier { get { return $"({Group},{Subgroup},{Code})"; } }
    }
}
