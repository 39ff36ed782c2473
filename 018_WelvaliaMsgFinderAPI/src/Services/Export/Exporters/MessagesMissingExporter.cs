/*
 * Writes, per language of an export template, a file of the message types whose text in that
 * language is missing, or questionable when the parameters treat such texts as missing, and fills
 * each gap from a substitution language. Export queries the data set once, then per language
 * writes a header and walks the messages grouped by group and subgroup name. Group and subgroup
 * headers are written lazily, so sections with nothing to substitute never appear. Messages that
 * also lack a substitution text go only to the export log.
 */
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    public class MessagesMissingExporter : IExporter
    {

        public IExportQueryExecutor ExportQueryExecutor { get; }

        public TextExportHelper TextExportHelper { get; }

        public IVersionRetriever VersionRetriever { get; }

        public MessagesMissingExporter(IExportQueryExecutor exportQueryExecutor, TextExportHelper textExportHelper, IVersionRetriever versionRetriever)
        {
            ExportQueryExecutor = exportQueryExecutor;
            TextExportHelper = textExportHelper;
            VersionRetriever = versionRetriever;
        }

        public async Task Export(ExportParameters exportParameters, IExportFolder exportFolder)
        {
            // Checked before the log starts or any query runs, because every gap is filled from
            // this language and the header prints its ISO code and names.
            if (exportParameters.SubstitutionLanguage == null)
            {
                throw new InvalidOperationException("No valid substitution language selected.");
            }

            var exportLog = exportFolder.ExportLog;
            await exportLog.StartExport(exportParameters.ExportTemplate.Name);
            // Fetched once, with the substitution language id, and reused for every language file
            // below.
            var dataSet = await ExportQueryExecutor.QueryExportDataSet(exportParameters.ExportTemplate.Id, ExportEntities.MessageTypes, exportParameters.SubstitutionLanguage.Id);
            var exportLanguages = exportParameters.ExportTemplate.ExportTemplateLanguages.AsQueryable().Select(exportLanguage => exportLanguage.Language);
            foreach (var exportLanguage in exportLanguages)
            {
                // For example, ControllerName "de" and extension "txt" give "de_missing.txt".
                using (var destinationFile = exportFolder.CreateOutputFile($"{exportLanguage.ControllerName}_missing.{exportParameters.FileExtension}"))
                {
                    await WriteFileHeader(exportParameters, exportLanguage, destinationFile);
                    await WriteGroupedMessages(exportParameters, dataSet, exportLanguage, destinationFile, exportLog);
                    destinationFile.Close();
                }
            }
            // Reached only if every language file was written without an exception.
            await exportLog.EndExport();
        }

        /// <summary>
        /// The '!' lines are tab-separated directives for version, encoding, target language and
        /// substitution language; the '#' lines are a readable block naming both languages and the
        /// application version.
        /// </summary>
        private async Task WriteFileHeader(ExportParameters exportParameters, TLanguage exportLanguage, System.IO.TextWriter destinationFile)
        {
            await destinationFile.WriteLineAsync("!version\t" + exportParameters.Version);
            await destinationFile.WriteLineAsync("!font\tutf8");
            await destinationFile.WriteLineAsync("!language\t" + exportLanguage.IsoCode);
            await destinationFile.WriteLineAsync("!substitution_language\t" + exportParameters.SubstitutionLanguage.IsoCode);
            await destinationFile.WriteLineAsync();
            await destinationFile.WriteLineAsync("#");
            await destinationFile.WriteLineAsync("#\tlanguage: " + exportLanguage.EnglishName + " / " + exportLanguage.NativeName);
            await destinationFile.WriteLineAsync("#");
            await destinationFile.WriteLineAsync("#\tsubstitution language: " + exportParameters.SubstitutionLanguage.EnglishName + " / " + exportParameters.SubstitutionLanguage.NativeName);
            await destinationFile.WriteLineAsync("#");
            await destinationFile.WriteLineAsync("#\tmessages exported from LiMsg database by");
            await destinationFile.WriteLineAsync("#\tprogram name: MsgFinder");
            await destinationFile.WriteLineAsync("#\tprogram version: " + VersionRetriever.GetApplicationVersion());
            await destinationFile.WriteLineAsync("#");
        }

        private async Task WriteGroupedMessages(ExportParameters exportParameters, ExportDataSet exportDataSet, TLanguage exportLanguage, System.IO.TextWriter destinationFile, IExportLog exportLog)
        {
            if (exportDataSet.MessageTypes == null || !exportDataSet.MessageTypes.Any())
            {
                return;
            }

            // Groups by the (group, subgroup) name pair, then regroups those pairs by group name.
            // For example, messages in (A,x), (A,y) and (B,x) give A→[x,y] and B→[x]. Grouping is
            // lazy and keeps the data set's message order within a subgroup.
            var byGroupsAndSubgroups = exportDataSet.MessageTypes?.GroupBy(messageType => new { messageType.MessageGroupName, messageType.MessageSubgroupName }).GroupBy(bySubgroups => bySubgroups.Key.MessageGroupName).Select(byGroups => new KeyValuePair<string, IEnumerable<KeyValuePair<string, IEnumerable<MessageType>>>>(
                byGroups.Key,
                byGroups.Select(bySubgroups => new KeyValuePair<string, IEnumerable<MessageType>>(
                    bySubgroups.Key.MessageSubgroupName,
                    bySubgroups))));

            foreach (var group in byGroupsAndSubgroups.OrderBy(a => a.Key))
            {
                await WriteGroup(exportParameters, exportLanguage, exportLog, group, destinationFile);
            }
        }

        private async Task WriteGroup(ExportParameters exportParameters, TLanguage exportLanguage, IExportLog exportLog, KeyValuePair<string, IEnumerable<KeyValuePair<string, IEnumerable<MessageType>>>> group, System.IO.TextWriter destinationFile)
        {
            // Lets the group header appear once, before the first subgroup with output; if
            // subgroup x has nothing to write but y does, the header is written while handling y.
            var groupHeaderWritten = false;
            foreach (var subgroup in group.Value.OrderBy(a => a.Key))
            {
                if (await WriteSubgroup(exportParameters, exportLanguage, exportLog, subgroup, destinationFile, group.Key, groupHeaderWritten))
                {
                    groupHeaderWritten = true;
                }
            }
        }

        /// <summary>
        /// Returns true only if a message line, and with it the subgroup header, was written.
        /// </summary>
        private async Task<bool> WriteSubgroup(ExportParameters exportParameters, TLanguage exportLanguage, IExportLog exportLog, KeyValuePair<string, IEnumerable<MessageType>> subgroup, System.IO.TextWriter destinationFile, string groupName, bool groupHeaderWritten)
        {
            var outputWritten = false;
            foreach (MessageType messageType in subgroup.Value)
            {
                // SingleOrDefault throws if a message type has two texts in the same language; a
                // null MessageTexts counts as no text.
                var msgText = messageType.MessageTexts?.SingleOrDefault(a => a.LanguageId == exportLanguage.Id);
                // Messages with a usable text in the export language produce no output and no log
                // entry.
                if (msgText == null || (exportParameters.TreatQuestionableTextsAsMissing && msgText.IsQuestionable))
                {
                    var substitutionText = messageType.MessageTexts?.SingleOrDefault(a => a.LanguageId == exportParameters.SubstitutionLanguage.Id);
                    if (substitutionText == null)
                    {
                        await exportLog.WriteLineAsync("Message Code (" + messageType.MessageGroupName + ", " + messageType.MessageSubgroupName + ", " + messageType.CodeAsHexString + ") has no message text in substitution language " + exportParameters.SubstitutionLanguage.EnglishName);
                    }
                    else
                    {
                        if (!outputWritten)
                        {
                            if (!groupHeaderWritten)
                            {
                                await TextExportHelper.WriteHeader(destinationFile, "group", groupName);
                            }
                            await TextExportHelper.WriteHeader(destinationFile, "subgroup", subgroup.Key);
                            outputWritten = true;
                        }
                        // Tab-separated fields: 'v' plus the substitution text's version, then the
                        // message code with '+' for activation, then the escaped text.
                        await destinationFile.WriteLineAsync($"v{substitutionText.Version}\t{TextExportHelper.GetMessageTypeCode(messageType, exportParameters)}+\t{TextExportHelper.EscapeText(substitutionText.ActivationText)}");
                        // The '-' deactivation line is skipped when there is no deactivation text
                        // or only activation texts were requested.
                        if (substitutionText.DeactivationText != null && !exportParameters.ActivationTextsOnly)
                        {
                            await destinationFile.WriteLineAsync($"v{substitutionText.Version}\t{TextExportHelper.GetMessageTypeCode(messageType, exportParameters)}-\t{TextExportHelper.EscapeText(substitutionText.DeactivationText)}");
                        }
                    }
                }
            }

            return outputWritten;
        }
    }
}
