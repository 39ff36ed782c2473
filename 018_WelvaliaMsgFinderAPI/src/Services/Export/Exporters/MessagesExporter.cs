/*
 * Writes one text export file per language of an export template, holding message texts grouped by
 * group and subgroup, then tips grouped by tip type, then links between message types and tips.
 * Export queries the data set once, and WriteMessagesForLanguage then filters that shared data set
 * for each language. The writers run in a fixed order: file header, grouped messages, tips, tip
 * links. A missing text is reported to the export log and that item is skipped, while the rest of
 * the export continues. TextExportHelper supplies the section headers, the formatting of message
 * codes and the escaping of text.
 */
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.API.Utility;
using Welvalia.MsgFinder.Common.Model.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Export.Exporters
{
    public class MessagesExporter : IExporter
    {
        public IExportQueryExecutor ExportQueryExecutor { get; }
        public TextExportHelper TextExportHelper { get; }
        public IVersionRetriever VersionRetriever { get; }

        public MessagesExporter(IExportQueryExecutor exportQueryExecutor, TextExportHelper textExportHelper, IVersionRetriever versionRetriever)
        {
            this.ExportQueryExecutor = exportQueryExecutor;
            this.TextExportHelper = textExportHelper;
            this.VersionRetriever = versionRetriever;
        }

        public async Task Export(Parameters.ExportParameters exportParameters, IExportFolder exportFolder)
        {
            var exportLog = exportFolder.ExportLog;

            // The log is opened before any file is written and closed only after every language is
            // done; if a language throws, EndExport is not reached.
            await exportLog.StartExport(exportParameters.ExportTemplate.Name);

            // The substitution language id is passed only when substitution is enabled, otherwise
            // null, so the query sees no substitution language.
            var exportDataSet = await ExportQueryExecutor.QueryExportDataSet(exportParameters.ExportTemplate.Id, ExportEntities.MessageTypes | ExportEntities.MessageTypeTips | ExportEntities.Tips, exportParameters.UseSubstitutionLanguage ? exportParameters.SubstitutionLanguage?.Id : null);
            // Each template language produces its own output file in the loop below.
            var exportLanguages = exportParameters.ExportTemplate.ExportTemplateLanguages.AsQueryable().Select(exportLanguage => exportLanguage.Language);

            foreach(var exportLanguage in exportLanguages)
            {
                await WriteMessagesForLanguage(exportLanguage, exportParameters, exportDataSet, exportFolder, exportLog);
            }
            await exportLog.EndExport();
        }


        private async Task WriteMessagesForLanguage(TLanguage exportLanguage, Parameters.ExportParameters exportParameters, ExportDataSet exportDataSet, IExportFolder exportFolder, IExportLog exportLog)
        {
            // The file name is the language's ControllerName plus the configured extension, e.g.
            // "X" and "msg" give "X.msg"; the using disposes the writer even if a write throws.
            using (var destinationFile = exportFolder.CreateOutputFile($"{exportLanguage.ControllerName}.{exportParameters.FileExtension}"))
            {
                // A null MessageTexts counts as no text, because the comparison with true turns a
                // null result into false.
                var messageTypes = exportDataSet.MessageTypes.Where(type => type.MessageTexts?.Any(text => text.LanguageId == exportLanguage.Id) == true).ToList();
                // A tip is kept when it has text in the export language or, with substitution
                // enabled, in the substitution language, matching the fallback in WriteTips.
                var tips = exportDataSet.Tips.Where(tip => tip.TipTexts?.Any(text => text.LanguageId == exportLanguage.Id || (exportParameters.UseSubstitutionLanguage && exportParameters.SubstitutionLanguage != null && text.LanguageId == exportParameters.SubstitutionLanguage.Id)) == true).ToList();
                var messageTypeIds = new HashSet<int>(messageTypes.Select(a => a.Id));
                var tipIds = new HashSet<int>(tips.Select(a => a.Id));
                // A link survives only when both its message type and its tip survived the filters
                // above.
                var messageTypeTips = exportDataSet.MessageTypeTips.Where(messageTypeTip => messageTypeIds.Contains(messageTypeTip.MessageTypeId) && tipIds.Contains(messageTypeTip.TipId)).ToList();

                var referencedTipIds = new HashSet<int>(messageTypeTips.Select(a => a.TipId));
                // Only tips referenced by a surviving link are written, so a tip with text but no
                // link is left out of the file.
                var referencedTips = tips.Where(a => referencedTipIds.Contains(a.Id)).ToList();

                await WriteFileHeader(exportParameters, exportLanguage, destinationFile);

                // The full MessageTypes list is passed here, and WriteSubgroup logs and skips each
                // type that has no text in this language.
                await WriteGroupedMessages(exportParameters, exportDataSet.MessageTypes, exportLanguage, destinationFile, exportLog);

                await WriteTipsByTypes(referencedTips, exportLanguage, exportParameters.UseSubstitutionLanguage ? exportParameters.SubstitutionLanguage : null, destinationFile, exportLog);

                await WriteMessageTypeTips(messageTypeTips, destinationFile);

                destinationFile.Close();
            }
        }

        private async Task WriteFileHeader(Parameters.ExportParameters exportParameters, TLanguage exportLanguage, TextWriter destinationFile)
        {
            // The version line is written only when a version is set; the other header lines are
            // always written.
            if (exportParameters.Version.HasValue)
            {
                await destinationFile.WriteLineAsync($"!version\t{exportParameters.Version}");
            }
            await destinationFile.WriteLineAsync("!font\tutf8");
            await destinationFile.WriteLineAsync($"!language\t{exportLanguage.IsoCode}");
            await destinationFile.WriteLineAsync();
            await destinationFile.WriteLineAsync($"#");
            await destinationFile.WriteLineAsync($"#\tlanguage: {exportLanguage.EnglishName} / {exportLanguage.NativeName}");
            await destinationFile.WriteLineAsync($"#");
            await destinationFile.WriteLineAsync($"#\tmessages exported from LiMsg database by");
            await destinationFile.WriteLineAsync($"#\tprogram name: MsgFinder");
            await destinationFile.WriteLineAsync($"#\tprogram version: {VersionRetriever.GetApplicationVersion()}");
            await destinationFile.WriteLineAsync($"#");
        }


        private async Task WriteGroupedMessages(Parameters.ExportParameters exportParameters, IList<MessageType> messageTypes, TLanguage exportLanguage, TextWriter destinationFile, IExportLog exportLog)
        {
            if (!messageTypes.Any())
            {
                return;
            }
            // Group message types by group
            var groups = messageTypes
                .GroupBy(messageType => new { messageType.MessageGroupName, messageType.MessageSubgroupName })
                .GroupBy(bySubgroups => bySubgroups.Key.MessageGroupName)
                .Select(byGroups => new KeyValuePair<string, IEnumerable<KeyValuePair<string, IEnumerable<MessageType>>>>
                (
                    byGroups.Key,
                    byGroups.Select(bySubgroups => new KeyValuePair<string, IEnumerable<MessageType>>(bySubgroups.Key.MessageSubgroupName, bySubgroups))
                ));

            // The flag is passed by value, so every group starts with false and gets its own group
            // header before its first subgroup that has output.
            bool groupHeaderWritten = false;
            // Groups are ordered by group name, subgroups by subgroup name in WriteGroup, and
            // message types by Code in WriteSubgroup.
            foreach (var group in groups.OrderBy(a => a.Key))
            {
                await WriteGroup(exportParameters, exportLanguage, exportLog, group, destinationFile, groupHeaderWritten);
            }
        }

        private async Task WriteGroup(Parameters.ExportParameters exportParameters, TLanguage exportLanguage, IExportLog exportLog, KeyValuePair<string, IEnumerable<KeyValuePair<string, IEnumerable<MessageType>>>> group, TextWriter destinationFile, bool groupHeaderWritten)
        {
            foreach (var subgroup in group.Value.OrderBy(a => a.Key))
            {
                // WriteSubgroup is awaited before the OR, so it always runs, and the OR keeps the
                // flag true once any subgroup wrote output. Example: if subgroup A has no texts
                // and B and C do, B writes the group and subgroup headers and C writes only its
                // subgroup header.
                groupHeaderWritten = await WriteSubgroup(exportParameters, exportLanguage, exportLog, subgroup, destinationFile, group.Key, groupHeaderWritten) || groupHeaderWritten;
            }
        }

        private async Task<bool> WriteSubgroup(Parameters.ExportParameters exportParameters, TLanguage exportLanguage, IExportLog exportLog, KeyValuePair<string, IEnumerable<MessageType>> subgroup, TextWriter destinationFile, string groupName, bool groupHeaderWritten)
        {
            // Headers are deferred until the first message type that has a text, so a subgroup
            // whose types all lack text leaves no header in the file.
            bool outputWritten = false;
            foreach (var messageType in subgroup.Value.OrderBy(a => a.Code))
            {
                // SingleOrDefault throws if a message type has two texts with the same language
                // id.
                var messageText = messageType.MessageTexts?.SingleOrDefault(a => a.LanguageId == exportLanguage.Id);
                if (messageText == null)
                {
                    await exportLog.WriteLineAsync($"Message Type ({messageType.MessageGroupName}, {messageType.MessageSubgroupName}, {messageType.CodeAsHexString}) has no message text in {exportLanguage.EnglishName}");
                    continue;
                }
                if (!outputWritten)
                {
                    if (!groupHeaderWritten)
                    {
                        await TextExportHelper.WriteHeader(destinationFile, "group", groupName);
                    }
                    await TextExportHelper.WriteHeader(destinationFile, "subgroup", subgroup.Key);
                    outputWritten = true;
                }
                // Each message gives a line of its formatted code with "+" and the escaped
                // activation text; a "-" line with the deactivation text follows unless that text
                // is null or ActivationTextsOnly is set.
                await destinationFile.WriteLineAsync($"{TextExportHelper.GetMessageTypeCode(messageType, exportParameters)}+\t{TextExportHelper.EscapeText(messageText.ActivationText)}");
                if (messageText.DeactivationText != null && !exportParameters.ActivationTextsOnly)
                {
                    await destinationFile.WriteLineAsync($"{TextExportHelper.GetMessageTypeCode(messageType, exportParameters)}-\t{TextExportHelper.EscapeText(messageText.DeactivationText)}");
                }
            }

            return outputWritten;
        }


        private async Task WriteTipsByTypes(IList<Tip> tips, TLanguage exportLanguage, TLanguage substitutionLanguage, TextWriter destinationFile, IExportLog exportLog)
        {
            if (!tips.Any())
            {
                return;
            }
            // Tips are grouped by TipTypeCode, and the groups are written in key order; within a
            // group the tips keep their input order.
            var tipsByType = tips.GroupBy(tip => tip.TipTypeCode).Select(byType => new KeyValuePair<string, IEnumerable<Tip>>(byType.Key, byType));

            foreach (var tipType in tipsByType.OrderBy(a => a.Key))
            {
                await WriteTips(exportLanguage, substitutionLanguage, exportLog, tipType, destinationFile);
            }
        }

        private async Task WriteTips(TLanguage exportLanguage, TLanguage substitutionLanguage, IExportLog exportLog, KeyValuePair<string, IEnumerable<Tip>> tipsByType, TextWriter writer)
        {
            // The tip-class header is written lazily, so a type whose tips all lack usable text
            // produces no header.
            bool headerWritten = false;
             
            foreach (var tip in tipsByType.Value)
            {
                var tipText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == exportLanguage.Id);
                if (tipText == null)
                {
                    // The fallback is tried only when a substitution language is given and differs
                    // from the export language; otherwise the tip is logged and skipped.
                    if (substitutionLanguage != null && substitutionLanguage.Id != exportLanguage.Id)
                    {
                        tipText = tip.TipTexts?.SingleOrDefault(a => a.LanguageId == substitutionLanguage.Id);
                        if (tipText == null)
                        {
                            await exportLog.WriteLineAsync($"Tip {tip.Id} has no tip text in {exportLanguage.EnglishName} or substitution language {substitutionLanguage.EnglishName}");
                            continue;
                        }
                        else
                        {
                            // When the substitution text is used, that is also logged, and the tip
                            // is written below with that text.
                            await exportLog.WriteLineAsync($"Tip {tip.Id} has no tip text in {exportLanguage.EnglishName}, using text in substitution language {substitutionLanguage.EnglishName}");
                        }
                    }
                    else
                    {
                        await exportLog.WriteLineAsync($"Tip {tip.Id} has no tip text in {exportLanguage.EnglishName}");
                        continue;
                    }
                }
                if (!headerWritten)
                {
                    await TextExportHelper.WriteHeader(writer, "tip-class", tipsByType.Key);
                    headerWritten = true;
                }
                // Each tip is written as its id, a tab and its escaped text.
                await writer.WriteLineAsync($"{tip.Id}\t{TextExportHelper.EscapeText(tipText.Text)}");
            }
        }

        private async Task WriteMessageTypeTips(IList<MessageTypeTip> messageTypeTips, TextWriter destinationFile)
        {
            if (!messageTypeTips.Any())
            {
                return;
            }
            // A single tip-link header with no name is written, followed by one line per link in
            // data set order.
            await TextExportHelper.WriteHeader(destinationFile, "tip-link", null);
            foreach (var messageTypeTip in messageTypeTips)
            {
                // The columns are group, subgroup, hex code, tip id and priority, then
                // LiuidFullPath, or ComponentFullPath when LiuidFullPath is null.
                await destinationFile.WriteLineAsync($"{messageTypeTip.MessageGroupName}\t{messageTypeTip.MessageSubgroupName}\t{messageTypeTip.CodeAsHexString}\t{messageTypeTip.TipId}\t{messageTypeTip.Priority}\t{messageTypeTip.LiuidFullPath ?? messageTypeTip.ComponentFullPath}");
            }
        }
    }
}
