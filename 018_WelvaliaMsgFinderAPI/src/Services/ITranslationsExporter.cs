/*
 * Writes a translations export into a supplied folder, reporting to a separate translations export
 * log passed alongside it.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export;
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.Common.Model.DataObjects.Translations;

namespace Welvalia.MsgFinder.API.Services
{
    public interface ITranslationsExporter
    {
        Task Export(TranslationsExportParameters exportParameters, IExportFolder exportFolder, ITranslationsExportLog exportLog);
    }
}
