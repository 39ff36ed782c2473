/*
 * Returns the exporter for an export type, or the translations exporter.
 */
namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExporterFactory
    {
        IExporter CreateExporter(ExportType exportType);
        ITranslationsExporter CreateTranslationsExporter();
    }
}
