namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    /// <summary>
    /// Represents the data of a text tip link that is to be updated form a tip import file.
    /// </summary>
    public class ParsedTipLink
    {
        public string Group { get; set; }
        public string Subgroup { get; set; }
        public long Code { get; set; }

        /// <summary>
        /// Links either to a tip being created in the same import or to an existing tip through
        /// TipId.
        /// </summary>
        public ParsedNewTip NewTipReference { get; set; }
        public int? TipId { get; set; }
        public int? Priority { get; set; }
        /// <summary>
        /// When set, the link is removed rather than created or updated.
        /// </summary>
        public bool Remove { get; set; }
        public string TaxonomyPath { get; set; }
    }
}
