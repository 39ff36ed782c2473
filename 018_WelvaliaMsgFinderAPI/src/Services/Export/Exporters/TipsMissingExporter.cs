/*
 * Writes, per language of an export template, a file of the tips whose text in that language is
 * missing, or questionable when the parameters treat such texts as missing, and fills each gap
 * with the tip's substitution language text. Export queries the tip data set once. Per language it
 * then writes the same header as the plain tips export, followed by the gaps sorted by tip id. A
 * gap with no substitution text either is only reported to the export log.
 */
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Utility;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    public class TipsMissingExporter : IExporter
    {

        public IExportQueryExecutor ExportQueryExecutor { get; }

        public TextExportHelper TextExportHelper { get; }

        public IVersionRetriever VersionRetriever { get; }

        public TipsMissingExporter(IExportQueryExecutor exportQueryExecutor, TextExportHelper textExportHelper, IVersionRetriever versionRetriever)
        {
            ExportQueryExecutor = exportQueryExecutor;
            TextExportHelper = textExportHelper;
            VersionRetriever = versionRetriever;
        }

        public async Task Export(ExportParameters exportParameters, IExportFolder exportFolder)
        {
            var exportLog = exportFolder.ExportLog;
            await exportLog.StartExport(exportParameters.ExportTemplate.Name);
            // The substitution language must be set, because its Id is read here, after the export
            // log has already been started.
            var dataSet = await ExportQueryExecutor.QueryExportDataSet(exportParameters.ExportTemplate.Id, ExportEntities.Tips, exportParameters.SubstitutionLanguage.Id);
            var exportLanguages = exportParameters.ExportTemplate.ExportTemplateLanguages.AsQueryable().Select(exportLanguage => exportLanguage.Language);
            foreach (var exportLanguage in exportLanguages)
            {
                // Same "_missing" naming as the message variant, e.g. "de_missing.txt".
                using (var destinationFile = exportFolder.CreateOutputFile($"{exportLanguage.ControllerName}_missing.{exportParameters.FileExtension}"))
                {
                    await WriteFileHeader(exportLanguage, destinationFile);
                    await WriteTips(dataSet, exportParameters, exportLanguage, destinationFile, exportLog);
                    destinationFile.Close();
                }
            }
            // Reached only when every language file was written without an exception.
            await exportLog.EndExport();
        }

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

        private async Task WriteTips(ExportDataSet exportDataSet, ExportParameters exportParameters, Common.Model.Entities.TLanguage exportLanguage, System.IO.TextWriter destinationFile, IExportLog exportLog)
        {
            if (exportDataSet.Tips == null || !exportDataSet.Tips.Any())
            {
                return;
            }

            // Tips with a usable text in the export language produce no line and no log entry.
            foreach (var tip in exportDataSet.Tips.OrderBy(a => a.Id))
            {
                // SingleOrDefault throws when a tip has more than one text for the same language;
                // a null TipTexts counts as no text.
                var tipText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == exportLanguage.Id);
                if (tipText == null || (exportParameters.TreatQuestionableTextsAsMissing && tipText.IsQuestionable))
                {
                    var substitutionText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == exportParameters.SubstitutionLanguage.Id);
                    if (substitutionText == null)
                    {
                        await exportLog.WriteLineAsync($"Tip {tip.Id} has no message text in substitution language {exportParameters.SubstitutionLanguage.EnglishName}");
                    }
                    else
                    {
                        // Each gap becomes "v<version><TAB><tip id><TAB><escaped text>", where the
                        // version is that of the substitution text. Unlike message lines, there
                        // are no group headers and no activation or deactivation markers.
                        await destinationFile.WriteLineAsync($"v{substitutionText.Version}\t{tip.Id}\t{TextExportHelper.EscapeText(substitutionText.Text)}");
                    }
                }
            }
        }
    }
}
