/*
 * Runs one import, writing its progress to the given log.
 */
using System.Threading.Tasks;

namespace Welvalia.MsgFinder.API.Services.Import.Importers
{
    public interface IImporter
    {
        Task Import(ImportParameters importParameters, IImportLog log);
    }
}
