/*
 * Writes one file per language of an export template, listing every tip that has a text in that
 * language. Export queries the tip data set once without a substitution language. For each
 * language it then writes a header and the tips sorted by id as "id<TAB>escaped text" lines. Tips
 * that lack a text in that language are only reported to the export log, and questionable texts
 * are written like any other.
 */
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Utility;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    public class TipsExporter : IExporter
    {

        public IExportQueryExecutor ExportQueryExecutor { get; }

        public TextExportHelper TextExportHelper { get; }

        public IVersionRetriever VersionRetriever { get; }

        public TipsExporter(IExportQueryExecutor exportQueryExecutor, TextExportHelper textExportHelper, IVersionRetriever versionRetriever)
        {
            ExportQueryExecutor = exportQueryExecutor;
            TextExportHelper = textExportHelper;
            VersionRetriever = versionRetriever;
        }

        public async Task Export(ExportParameters exportParameters, IExportFolder exportFolder)
        {
            var exportLog = exportFolder.ExportLog;
            await exportLog.StartExport(exportParameters.ExportTemplate.Name);
            // The language id is null because this export fills no gaps, so no substitution
            // language is requested.
            var dataSet = await ExportQueryExecutor.QueryExportDataSet(exportParameters.ExportTemplate.Id, ExportEntities.Tips, null);
            var exportLanguages = exportParameters.ExportTemplate.ExportTemplateLanguages.AsQueryable().Select(exportLanguage => exportLanguage.Language);
            foreach (var exportLanguage in exportLanguages)
            {
                // The file is named after the language's ControllerName, e.g. "de.txt" for
                // ControllerName "de" and extension "txt", without the "_missing" suffix of the
                // missing-text exporters.
                using (var destinationFile = exportFolder.CreateOutputFile($"{exportLanguage.ControllerName}.{exportParameters.FileExtension}"))
                {
                    await WriteFileHeader(exportLanguage, destinationFile);
                    await WriteTips(dataSet, exportLanguage, destinationFile, exportLog);
                    destinationFile.Close();
                }
            }
            // Reached only when every language file was written without an exception.
            await exportLog.EndExport();
        }

        /// <summary>
        /// Same layout as the messages header but without the version and substitution language
        /// directives, and it ends with an empty line before the tip lines.
        /// </summary>
        private async Task WriteFileHeader(Common.Model.Entities.TLanguage exportLanguage, System.IO.TextWriter destinationFile)
        {
            await destinationFile.WriteLineAsync("!font\tutf8");
            await destinationFile.WriteLineAsync("!language\t" + exportLanguage.IsoCode);
            await destinationFile.WriteLineAsync();
            await destinationFile.WriteLineAsync("#");
            await destinationFile.WriteLineAsync("#\tlanguage: " + exportLanguage.EnglishName + " / " + exportLanguage.NativeName);
            await destinationFile.WriteLineAsync("#");
            await destinationFile.WriteLineAsync("#\tmessages exported from LiMsg database by");
            await destinationFile.WriteLineAsync("#\tprogram name: MsgFinder");
            await destinationFile.WriteLineAsync("#\tprogram version: " + VersionRetriever.GetApplicationVersion());
            await destinationFile.WriteLineAsync("#");
            await destinationFile.WriteLineAsync("");
        }

        private async Task WriteTips(ExportDataSet exportDataSet, Common.Model.Entities.TLanguage exportLanguage, System.IO.TextWriter destinationFile, IExportLog exportLog)
        {
            // Without tips the file keeps only its header.
            if (exportDataSet.Tips == null || !exportDataSet.Tips.Any())
            {
                return;
            }

            foreach (var tip in exportDataSet.Tips.OrderBy(a => a.Id))
            {
                // SingleOrDefault throws if a tip has two texts in the same language; a null
                // TipTexts counts as missing.
                var tipText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == exportLanguage.Id);
                if (tipText == null)
                {
                    await exportLog.WriteLineAsync($"Tip {tip.Id} has no tip text in {exportLanguage.EnglishName}");
                }
                else
                {
                    await destinationFile.WriteLineAsync($"{tip.Id}\t{TextExportHelper.EscapeText(tipText.Text)}");
                }
            }
        }
    }
}
