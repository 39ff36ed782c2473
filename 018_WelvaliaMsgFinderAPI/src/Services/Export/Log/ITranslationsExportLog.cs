/*
 * Async log for a translations export: it starts under template and source-language names, records
 * issues tied to a message type or a tip plus source language, then ends.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Models;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Export.Log
{
    public interface ITranslationsExportLog
    {
        Task StartExportAsync(string templateName, string sourceLanguageEnglishName);
        Task WriteIssueAsync(MessageType sourceMessageType, TLanguage sourceLanguage, string text);
        Task WriteIssueAsync(Tip sourceTip, TLanguage sourceLanguage, string text);
        Task EndExportAsync();
    }
}
