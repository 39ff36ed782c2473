/*
 * Disposable working folder for one export. Output and transformation files are opened as text
 * writers, an export log goes with the folder, and ZipFolder packs it asynchronously and returns a
 * string; CreateTransformationFile is marked obsolete.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Welvalia.MsgFinder.API.Services.Export.Log;

namespace Welvalia.MsgFinder.API.Services.Export
{
    public interface IExportFolder : IDisposable
    {
        DirectoryInfo Folder { get; }
        DirectoryInfo TransformationSubfolder { get; }
        IExportLog ExportLog { get; }
        TextWriter CreateOutputFile(string filename);
        [Obsolete]
        TextWriter CreateTransformationFile(string filename);
        Task<string> ZipFolder();
    }
}
