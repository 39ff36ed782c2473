/*
 * Runs an import for the given parameters and returns its result asynchronously.
 */
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Import
{
    public interface IImportService
    {
        Task<ImportResult> PerformImport(ImportParameters parameters);
    }
}
