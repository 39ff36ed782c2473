/*
 * Runs exports and lists their archives. For each export, the folder factory makes a new folder,
 * an exporter chosen by the export kind writes into it, and the folder is then zipped and the zip
 * path returned. Translation exports follow the same path, but the exporter also gets a
 * translations log that wraps the folder's own log. Archived exports are found by scanning the
 * configured export directory for zip files.
 */
using System.Linq;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.Common.Utility;
using Microsoft.Extensions.Options;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public class ExportService : IExportService
    {
        public IExportFolderFactory ExportFolderFactory { get; }

        public IExporterFactory ExporterFactory { get; }

        public IOptions<ExportOptions> ExportOptions { get; }

        public IFileUtility FileUtility { get; }

        public ITranslationsExportLogFactory TranslationsExportLogFactory { get; }

        public ExportService(
            IExportFolderFactory exportFolderFactory,
            IExporterFactory exporterFactory,
            IOptions<ExportOptions> exportOptions,
            IFileUtility fileUtility,
            ITranslationsExportLogFactory translationExportLogFactory)
        {
            ExportFolderFactory = exportFolderFactory;
            ExporterFactory = exporterFactory;
            ExportOptions = exportOptions;
            FileUtility = fileUtility;
            TranslationsExportLogFactory = translationExportLogFactory;
        }

        /// <summary>
        /// ZipFolder runs only after the exporter's task completes, because the zip is built from
        /// whatever the folder holds at that moment. If the exporter throws, the folder is not
        /// zipped and the exception reaches the caller.
        /// </summary>
        public async Task<string> PerformExport(ExportParameters exportParameters)
        {
            IExportFolder exportFolder = ExportFolderFactory.CreateExportFolder(exportParameters);
            IExporter exporter = ExporterFactory.CreateExporter(exportParameters.ExportType);

            await exporter.Export(exportParameters, exportFolder);

            string zipPath = await exportFolder.ZipFolder();
            return zipPath;
        }

        public async Task<string> PerformTranslationsExport(TranslationsExportParameters exportParameters)
        {
            // The folder is named from the template name plus the fixed "Translations" part, so
            // ExportTemplate must be non-null by the time this runs.
            IExportFolder exportFolder = ExportFolderFactory.CreateExportFolder(exportParameters.ExportTemplate.Name, "Translations");
            ITranslationsExporter exporter = ExporterFactory.CreateTranslationsExporter();
            var translationsExportLog = TranslationsExportLogFactory.CreateTranslationsExportLog(exportFolder.ExportLog);

            await exporter.Export(exportParameters, exportFolder, translationsExportLog);

            string zipPath = await exportFolder.ZipFolder();
            return zipPath;
        }

        /// <summary>
        /// Keeps only names that end in ".zip". EndsWith is case-sensitive here, so ".ZIP" is
        /// skipped. Each kept name is then combined with the export directory.
        /// </summary>
        public string[] GetArchivedExportFiles() => FileUtility.GetFilesInDirectory(ExportOptions.Value.ExportDirectory)
            .Where(a => a.EndsWith(".zip"))
            .Select(a => System.IO.Path.Combine(ExportOptions.Value.ExportDirectory, a))
            .ToArray();
    }
}
