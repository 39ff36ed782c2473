/*
 * Runs a translation import asynchronously, with parameter and result types of its own, apart from
 * the general import.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public interface ITranslationImportService
    {
        Task<TranslationImportResult> PerformImport(TranslationImportParameters parameters);
    }
}
