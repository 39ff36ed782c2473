/*
 * Creates one working folder per export call. Each call makes a new subdirectory under the
 * configured export root and wraps it in an ExportFolder, together with a log that writes to
 * export.log inside it. The folder name joins the sanitized template name, the export type, a
 * timestamp to the second taken from the injected clock, and the sanitized user name. The overload
 * that takes export parameters only pulls out the template name and type and passes them on.
 */
using System;
using System.IO;
using Microsoft.Extensions.Options;
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.API.Services.Export.Parameters;
using Welvalia.MsgFinder.API.Services.UserContext;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public class ExportFolderFactory : IExportFolderFactory
    {
        public IOptions<ExportOptions> ExportOptions { get; }
        public ISystemTime SystemTime { get; }
        public IFileUtility FileUtility { get; }
        public IUserContextService UserContextService { get; }

        public ExportFolderFactory(IOptions<ExportOptions> exportOptions,
            ISystemTime systemTime,
            IFileUtility fileUtility,
            IUserContextService userContextService)
        {
            ExportOptions = exportOptions;
            SystemTime = systemTime;
            FileUtility = fileUtility;
            UserContextService = userContextService;
        }

        /// <summary>
        /// Creates an export folder and log subfolder for an export call.
        /// </summary>
        /// <param name="exportParameters">The parameters of the export call</param>
        public IExportFolder CreateExportFolder(ExportParameters exportParameters)
        {
            return CreateExportFolder(exportParameters.ExportTemplate.Name, exportParameters.ExportType.ToString());
        }

        /// <summary>
        /// Creates an export folder and log subfolder
        /// </summary>
        /// <param name="exportTemplateName">Name of the export template.</param>
        /// <param name="exportType">Type of the export.</param>
        public IExportFolder CreateExportFolder(string exportTemplateName, string exportType)
        {
            var date = SystemTime.Current;
            // The result looks like Orders-Csv-yyyyMMdd-HHmmss-user. The same user exporting the
            // same template and type twice within one second gets the same name, and
            // CreateSubdirectory then returns the existing directory.
            var subdirectoryName = FileUtility.SanitizeFileName(exportTemplateName) + "-" + exportType + date.ToString("-yyyyMMdd-HHmmss-") + FileUtility.SanitizeFileName(UserContextService.UserName);
            var exportSubdirectory = GetExportDirectory().CreateSubdirectory(subdirectoryName);

            return new ExportFolder(exportSubdirectory,
                CreateExportLog(exportSubdirectory),
                FileUtility);
        }

        private DirectoryInfo GetExportDirectory()
        {
            try
            {
                // The DirectoryInfo constructor rejects a null or malformed path. That error is
                // rethrown as an ExportException that names the configured value. Whether the
                // directory exists is not checked here.
                var directory = new DirectoryInfo(ExportOptions.Value.ExportDirectory);
                return directory;
            }
            catch (Exception e)
            {
                throw new ExportException("Invalid export directory '" + ExportOptions.Value.ExportDirectory + "' configured.", e);
            }
        }

        private ExportLog CreateExportLog(DirectoryInfo exportSubdirectory)
        {
            var logFilename = Path.Combine(exportSubdirectory.FullName, "export.log");
            // The StreamWriter creates or overwrites export.log at once, so the log file exists
            // before the folder is returned. The log gets its own new SystemTime, not the injected
            // one.
            return new ExportLog(new StreamWriter(logFilename), new SystemTime());
        }
    }
}
