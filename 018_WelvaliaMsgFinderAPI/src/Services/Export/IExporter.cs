/*
 * Writes one export into a folder passed in by the caller rather than one it creates.
 */
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Parameters;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExporter
    {
        Task Export(ExportParameters exportParameters, IExportFolder exportFolder);
    }
}
