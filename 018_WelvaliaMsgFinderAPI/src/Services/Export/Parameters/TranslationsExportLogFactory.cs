/*
 * Wraps the given export log in a new TranslationsExportLog on each call.
 */
using Welvalia.MsgFinder.API.Services.Export.Log;

namespace Welvalia.MsgFinder.API.Services.Export.Parameters
{
    public class TranslationsExportLogFactory : ITranslationsExportLogFactory
    {
        public ITranslationsExportLog CreateTranslationsExportLog(IExportLog exportLog) => new TranslationsExportLog(exportLog);
    }
}
