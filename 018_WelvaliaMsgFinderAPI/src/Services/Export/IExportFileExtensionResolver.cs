/*
 * Chooses the output file extension from the export type together with the export template.
 */
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExportFileExtensionResolver
    {
        string ResolveFileExtension(ExportType exportType, TExportTemplate exportTemplate);
    }
}
