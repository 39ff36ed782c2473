namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    /// <summary>
    /// Represents data to be updated of a tip that is to be updated by applying a tip import file.
    /// </summary>
    public class ParsedTipUpdate
    {
        public int Id { get; set; }
        /// <summary>
        /// The tip version that the update applies to.
        /// </summary>
        public int Version { get; set; }
        public string Text { get; set; }
    }
}
