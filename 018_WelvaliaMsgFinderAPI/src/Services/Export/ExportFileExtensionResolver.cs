/*
 * Chooses the file extension for an export from its template. Message exports use
 * MessageFileExtension and tip exports use TipFileExtension, and a null or empty value falls back
 * to txt. Any other export type, such as XML, always gets txt whatever the template holds.
 */
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public class ExportFileExtensionResolver : IExportFileExtensionResolver
    {
        public string ResolveFileExtension(ExportType exportType, TExportTemplate exportTemplate)
        {
            if (exportType == ExportType.Messages || exportType == ExportType.MessagesMissing)
            {
                if (string.IsNullOrEmpty(exportTemplate.MessageFileExtension))
                {
                    return "txt";
                }
                else
                {
                    return exportTemplate.MessageFileExtension;
                }
            }
            else if (exportType == ExportType.Tips || exportType == ExportType.TipsMissing)
            {
                if (string.IsNullOrEmpty(exportTemplate.TipFileExtension))
                {
                    return "txt";
                }
                else
                {
                    return exportTemplate.TipFileExtension;
                }
            }
            else
            {
                return "txt";
            }
        }
    }
}
