/*
 * Entry points for exports: a normal export and a translations export, each returning a string
 * asynchronously, plus a synchronous list of archived export files.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.Common.Constants;
using Welvalia.MsgFinder.Common.Model;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExportService
    {
        Task<string> PerformExport(ExportParameters exportParameters);
        Task<string> PerformTranslationsExport(TranslationsExportParameters exportParameters);
        string[] GetArchivedExportFiles();
    }
}
