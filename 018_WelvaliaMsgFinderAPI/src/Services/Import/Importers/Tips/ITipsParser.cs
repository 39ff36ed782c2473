/*
 * Parses tip import input into its parsed form, taking the import log.
 */
namespace Welvalia.MsgFinder.API.Services.Import.Importers.Tips
{
    public interface ITipsParser
    {
        ParsedTipImport Parse(ImportParameters importParameters, IImportLog log);
    }
}
