/*
 * Adapts a general export log to translation exports by formatting each entry as one text line and
 * passing it to the injected log. Callers start an export, write issues for message types or tips,
 * then end it.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Export.Log
{
    public class TranslationsExportLog : ITranslationsExportLog
    {
        private readonly IExportLog _exportLog;

        public TranslationsExportLog(IExportLog exportLog)
        {
            _exportLog = exportLog;
        }

        public async Task StartExportAsync(string templateName, string sourceLanguageEnglishName)
        {
            // Awaited first so the source-language line is written after whatever StartExport
            // writes.
            await _exportLog.StartExport(templateName);
            await _exportLog.WriteLineAsync($"The source Language for this translations export is {sourceLanguageEnglishName}");
        }

        public async Task EndExportAsync()
        {
            await _exportLog.EndExport();
        }

        public async Task WriteIssueAsync(MessageType messageType, TLanguage sourceLanguage, string text)
        {
            // Produces lines like "Message Type Group:Subgroup:Code (English): text".
            await _exportLog.WriteLineAsync($"Message Type {messageType.MessageGroupName}:{messageType.MessageSubgroupName}:{messageType.Code} ({sourceLanguage.EnglishName}): {text}");
        }

        public async Task WriteIssueAsync(Tip tip, TLanguage sourceLanguage, string text)
        {
            // Tips are identified only by their Id, unlike message types.
            await _exportLog.WriteLineAsync($"Tip {tip.Id} ({sourceLanguage.EnglishName}): {text}");
        }
    }
}
