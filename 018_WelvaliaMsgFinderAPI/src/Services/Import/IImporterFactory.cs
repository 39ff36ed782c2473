/*
 * Returns the importer for an import type: messages, tips or translations.
 */
using Welvalia.MsgFinder.API.Services.Import.Importers;
using Welvalia.MsgFinder.API.Services.Import.Importers.Messages;
using Welvalia.MsgFinder.API.Services.Import.Importers.Tips;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public interface IImporterFactory
    {
        IImporter CreateImporter(ImportType type);
    }
}
