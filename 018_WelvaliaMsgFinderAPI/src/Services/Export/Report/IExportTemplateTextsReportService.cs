/*
 * Reports how complete the translations of one export template's message texts or tip texts are,
 * the text type choosing which.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DataObjects;

namespace Welvalia.MsgFinder.API.Services.Export.Report
{
    public enum ExportTextType { MessageText, TipText }
    public interface IExportTemplateTextsReportService
    {
        Task<TranslationTextCompleteness> GetTranslationTextsCompleteness(int exportTemplateId, ExportTextType textType);
    }
}
