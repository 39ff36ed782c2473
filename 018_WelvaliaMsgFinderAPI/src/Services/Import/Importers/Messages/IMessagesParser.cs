/*
 * Parses message import input into its parsed form, taking the import log.
 */
namespace Welvalia.MsgFinder.API.Services.Import.Importers.Messages
{
    public interface IMessagesParser
    {
        ParsedMessageImport Parse(ImportParameters importParameters, IImportLog log);
    }
}
