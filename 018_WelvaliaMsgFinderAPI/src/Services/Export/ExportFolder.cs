using Ionic.Zip;
using System;
using System.IO;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Log;
using Welvalia.MsgFinder.Common.Utility;

namespace Welvalia.MsgFinder.API.Services.Export
{
    // Represents a folder with export data
    public class ExportFolder : IExportFolder
    {
        // The folder name of the Transformation subfolder
        private const string TransformationSubfolderName = "transformation";

        /// <summary>
        /// Gets the directory for the export folder.
        /// </summary>
        public DirectoryInfo ExportDirectory { get; }

        /// <summary>
        /// Gets the writer for the export log file.
        /// </summary>
        public IExportLog Log => ExportLog;

        /// <summary>
        /// Gets the Utility fr working with files
        /// </summary>
        public IFileUtility FileUtility { get; }

        public ExportFolder(DirectoryInfo exportDirectory, IExportLog exportLog, IFileUtility fileUtility)
        {
            ExportDirectory = exportDirectory;
            ExportLog = exportLog;
            FileUtility = fileUtility;
        }

        /// <summary>
        /// Gets the writer for the export log file.
        /// </summary>
        public IExportLog ExportLog { get; }

        /// <summary>
        /// Gets the underlying folder for the export data.
        /// </summary>
        public DirectoryInfo Folder => ExportDirectory;

        /// <summary>
        /// Gets the folder, where transformation output files should be placed
        /// </summary>
        public DirectoryInfo TransformationSubfolder
        {
            get
            {
                // Ensure, directory exists
                var directory = new DirectoryInfo(Path.Combine(ExportDirectory.FullName, TransformationSubfolderName));
                // The subfolder is created on demand, so an export that never asks for it has no
                // transformation folder in its zip.
                if (!directory.Exists)
                {
                    directory.Create();
                }
                return directory;
            }
        }

        /// <summary>
        /// Creates a file for output.
        /// </summary>
        /// <param name="filename">Name of the file.</param>
        /// <remarks>The caller needs to dispose the returned TextWriter!</remarks>
        public TextWriter CreateOutputFile(string filename)
        {
            var sanitizedFileName = FileUtility.SanitizeFileName(filename);
            // StreamWriter overwrites an existing file of the same name, so two outputs whose
            // names sanitize alike replace each other.
            return new StreamWriter(Path.Combine(ExportDirectory.FullName, sanitizedFileName));
        }

        /// <summary>
        /// Creates a file for transformation output.
        /// </summary>
        /// <param name="filename">Name of the file.</param>
        /// <returns></returns>
        public TextWriter CreateTransformationFile(string filename)
        {
            // Ensure, directory exists
            var directory = new DirectoryInfo(Path.Combine(ExportDirectory.FullName, TransformationSubfolderName));
            if (!directory.Exists)
            {
                directory.Create();
            }
            // Unlike CreateOutputFile, the name is not sanitized here, so the caller must pass a
            // plain file name without path separators.
            return new StreamWriter(Path.Combine(directory.FullName, filename));
        }

        /// <summary>
        /// Zips the export folder and returns the file name of the ZIP file.
        /// The export folder will be deleted.
        /// </summary>
        /// <returns></returns>
        public async Task<string> ZipFolder()
        {
            // Close log file before creating zip
            ExportLog.Dispose();

            // Create zip
            var zipFileName = ExportDirectory.FullName + ".zip";
            // The archive takes the folder path plus ".zip", so it sits next to the export folder
            // rather than inside it; a path inside would make the zip try to include itself.
            using (var zipFile = new ZipFile(zipFileName))
            {
                // The log must already be disposed here, otherwise export.log could be locked or
                // only partly flushed when it is read into the archive.
                zipFile.AddDirectory(ExportDirectory.FullName);
                await Task.Run(() => zipFile.Save());
                // The folder is removed only after Save has returned, so a failed save leaves the
                // export data on disk and the exception reaches the caller.
                ExportDirectory.Delete(recursive: true);
            }
            return zipFileName;
        }

        /// <summary>
        /// Closes log file
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes log file
        /// </summary>
        /// <param name="disposing">If set to <c>true</c>, this method is called
        /// from the Dispose method.
        /// If set to <c>false</c>, this method is called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the log is released, and only on an explicit Dispose, since a finalizer must
            // not touch other managed objects.
            if (!disposing) return;
            ExportLog.Dispose();
        }
    }
}
