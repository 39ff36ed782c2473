namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    /// <summary>
    /// Represents data required for creating a new text tip that is referenced by other objects (e.g. text tip link).
    /// </summary>
    public class ParsedNewTip
    {
        public int Reference { get; set; }
        public int TipType { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Marks whether other parsed objects refer to this new tip.
        /// </summary>
        public bool IsReferenced { get; set; }

        public string ReferenceString => "@" + Reference;
    }
}
