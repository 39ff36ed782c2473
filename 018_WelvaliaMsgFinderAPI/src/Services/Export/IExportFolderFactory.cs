/*
 * Creates export folders either from full export parameters or from a template name and an export
 * type given as strings.
 */
using Welvalia.MsgFinder.API.Services.Export.Parameters;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExportFolderFactory
    {
        IExportFolder CreateExportFolder(ExportParameters exportParameters);
        IExportFolder CreateExportFolder(string exportTemplateName, string exportType);
    }
}
