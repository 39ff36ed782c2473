/*
 * A parsed taxonomy path, with a flag marking it for removal.
 */
namespace Welvalia.MsgFinder.API.Services.Import.Importers
{
    public class ParsedTaxonomyReference
    {
        public string Path { get; set; }
        public bool Remove { get; set; }
    }
}
