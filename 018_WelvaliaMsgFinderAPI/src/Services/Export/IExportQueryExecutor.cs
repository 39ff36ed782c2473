/*
 * Loads the data set of one export template, limited to the entities flagged in exportEntities,
 * with an optional replacement language id.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Models;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExportQueryExecutor
    {
        Task<ExportDataSet> QueryExportDataSet(int exportTemplateId, ExportEntities exportEntities, int? replacementLanguage = null);
    }
}
