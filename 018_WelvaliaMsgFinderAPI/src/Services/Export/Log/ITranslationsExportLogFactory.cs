/*
 * Builds a translations export log on top of an existing export log.
 */
namespace Welvalia.MsgFinder.API.Services.Export.Log
{
    public interface ITranslationsExportLogFactory
    {
        ITranslationsExportLog CreateTranslationsExportLog(IExportLog exportLog);
    }
}
