// Stand-in for the MCom core library: the controller's file system as the file service presents
// it (Welvalia.MCom.SpsMonitoring.Files, .Legacy.Files, CommunicationLayer.Impl.Files): volumes,
// directories and files of the simulated controller, transfers in both directions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using Welvalia.MCom.CommunicationLayer.Impl.Connection;
using Welvalia.MCom.CommunicationLayer.Impl.Files;
using Welvalia.MCom.Simulation;
using Welvalia.MCom.SpsMonitoring.Legacy.Files;

namespace Welvalia.MCom.SpsMonitoring.Legacy.Files
{
    public enum FileSystem
    {
        Unknown,
        Fat,
        Fat32
    }
}

namespace Welvalia.MCom.SpsMonitoring.Files
{
    public enum FileOperationState
    {
        Started,
        Progress,
        Finished,
        Cancelled,
        Error
    }

    public delegate void FileOperationEventHandler(string filePath, uint size, FileOperationState state, long currentSize);

    /// <summary>A path on the controller, "A:\dir\file"; a path without a drive is kept as given (a local path).</summary>
    public class ControllerPath
    {
        private readonly string _local;

        public ControllerPath(string path)
        {
            int colon = path.IndexOf(':');
            if (colon <= 0)
            {
                _local = path;
                Name = Path.GetFileName(path.Replace('\\', '/'));
                return;
            }
            Volume = path.Substring(0, colon);
            var parts = path.Substring(colon + 1).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                Name = Volume + ":";
                return;
            }
            Name = parts[parts.Length - 1];
            if (parts.Length > 1)
                Folders = parts.Take(parts.Length - 1).ToArray();
        }

        public ControllerPath(ControllerPath other)
        {
            _local = other._local;
            Volume = other.Volume;
            Folders = other.Folders;
            Name = other.Name;
        }

        public string Volume { get; }
        public string[] Folders { get; }
        public string Name { get; set; }

        public bool IsVolumeRoot
        {
            get { return _local == null && Name == Volume + ":"; }
        }

        public string QualifiedPath
        {
            get
            {
                if (_local != null)
                    return _local;
                if (IsVolumeRoot)
                    return Volume + ":";
                return Volume + ":\\" + string.Concat((Folders ?? new string[0]).Select(f => f + "\\")) + Name;
            }
        }

        public ControllerPath Parent
        {
            get { return Folders == null ? new ControllerPath(Volume + ":") : new ControllerPath(Volume + ":\\" + string.Join("\\", Folders)); }
        }

        public override string ToString()
        {
            return QualifiedPath;
        }
    }

    public interface IMComFileInfo
    {
        ControllerPath Path { get; }
        bool IsDirectory { get; }
        ulong Size { get; }
        DateTime ChangeTime { get; }
        uint Crc32 { get; }
    }

    public interface IFileDownloadContent
    {
        MemoryStream Content { get; }
        DateTime FileChangeTime { get; }
    }

    public interface IVolumeInfo
    {
        ControllerPath MountedOn { get; }
        FileSystem FilesystemType { get; }
        long SizeBytes { get; }
        long UsedBytes { get; }
    }

    /// <summary>What volumes and directories offer: children, creating, removing, renaming.</summary>
    public interface IMComFileContainer
    {
        Task<IEnumerable<IMComFile>> RetrieveChildrenAsync();
        Task<IEnumerable<IMComFile>> Children();
        Task UpdateAsync();
        Task<IMComFile> CreateDirectoryAsync(ControllerPath path);
        Task<int> RemoveFileAsync(ControllerPath path);
        Task<int> RenameAsync(ControllerPath from, ControllerPath to);
    }

    public interface IVolume : IMComFileContainer
    {
        IVolumeInfo VolumeInfo { get; }
    }

    public interface IMComFile : IMComFileContainer
    {
        Task<IMComFileInfo> FileInfo { get; }
        bool IsDirectory { get; }
        ulong FileSize { get; }
        uint FileCrc32 { get; }
        DateTime FileChangeTime { get; }
        IVolume Volume { get; }
        IMComFile ParentFile { get; }
        void InvalidateContent();
    }

    public interface IFileService
    {
        IEnumerable<IVolume> GetVolumes();
        Task<IEnumerable<IVolume>> RetrieveVolumesAsync();
        Task<IMComFile> GetMComFile(ControllerPath path, bool isDirectory);
        bool RetrieveFileExists(ControllerPath path);
        Task<bool> RetrieveFileExistsAsync(ControllerPath path);
        Task<IFileDownloadContent> RetrieveFileContentAsync(ControllerPath path, CancellationToken token, FileOperationEventHandler progress);
        Task<IFileDownloadContent> RetrieveFastFileContentAsync(ControllerPath path, CancellationToken token, FileOperationEventHandler progress);
        Task<IFileDownloadContent> RetrieveFileContentAsyncForUec3(string path, CancellationToken token, FileOperationEventHandler progress);
        Task<string> RetrieveGroupsFileContentMaster5();
        Task<IMComFileInfo> CreateFileAsync(ControllerPath path);
        Task<int> DeleteFileAsync(ControllerPath path, bool isDirectory);
        Task<int> CopyFileAsync(ControllerPath source, ControllerPath target);
        Task<int> SendFileForceAsync(ControllerPath localPath, ControllerPath controllerPath, CancellationToken token, FileOperationEventHandler progress);
        Task<int> RetrieveTotalMessageCount();
        Task<int> ClearMessageStack();
    }
}

namespace Welvalia.MCom.CommunicationLayer.Util
{
    public static class FileUtility
    {
        /// <summary>Seconds since 1970-01-01 (UTC).</summary>
        public static long FileTimeToUnixTimeStamp(DateTime fileTime)
        {
            return (long)(fileTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}

namespace Welvalia.MCom.Internal
{
    /// <summary>A memory stream that COM clients can read as an IStream.</summary>
    public class SculiStream : MemoryStream, IStream
    {
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = base.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            base.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = base.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.WriteInt64(plibNewPosition, position);
        }

        public void SetSize(long libNewSize) { SetLength(libNewSize); }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            var buffer = new byte[cb];
            int read = base.Read(buffer, 0, (int)cb);
            pstm.Write(buffer, read, pcbWritten);
            if (pcbRead != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.WriteInt64(pcbRead, read);
        }

        public void Commit(int grfCommitFlags) { Flush(); }
        public void Revert() { }
        /// <summary>
        /// LockRegion and UnlockRegion accept any range and do nothing, so no byte range is ever
        /// locked; under COM, a stream that does not support region locking reports
        /// STG_E_INVALIDFUNCTION instead of success.
        /// </summary>
        public void LockRegion(long libOffset, long cb, int dwLockType) { }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }

        /// <summary>
        /// The grfStatFlag argument is ignored, and only cbSize and type (2, a stream) are filled
        /// in; under COM, IStream::Stat also reports the stream's name (unless STATFLAG_NONAME is
        /// passed), its times and its access mode, which stay empty or zero here.
        /// </summary>
        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = Length, type = 2 };
        }

        public void Clone(out IStream ppstm)
        {
            var clone = new SculiStream();
            var buffer = ToArray();
            clone.Write(buffer, 0, buffer.Length);
            clone.Position = 0;
            ppstm = clone;
        }
    }
}

namespace Welvalia.MCom.CommunicationLayer.Impl.Files
{
    using Welvalia.MCom.SpsMonitoring.Files;

    public class MComFileInfo : IMComFileInfo
    {
        public ControllerPath Path { get; set; }
        public bool IsDirectory { get; set; }
        public ulong Size { get; set; }
        public DateTime ChangeTime { get; set; }
        public uint Crc32 { get; set; }

        /// <summary>Reads "path|D or F|size|ticks|crc" as the simulated controller answers it.</summary>
        internal static MComFileInfo Parse(string stat)
        {
            var f = stat.Split('|');
            return new MComFileInfo
            {
                Path = new ControllerPath(f[0]),
                IsDirectory = f[1] == "D",
                Size = ulong.Parse(f[2], CultureInfo.InvariantCulture),
                ChangeTime = new DateTime(long.Parse(f[3], CultureInfo.InvariantCulture), DateTimeKind.Utc),
                Crc32 = uint.Parse(f[4], CultureInfo.InvariantCulture)
            };
        }
    }

    public class FileDownloadContent : IFileDownloadContent
    {
        public FileDownloadContent(byte[] content, DateTime changeTime)
        {
            Content = new MemoryStream(content, 0, content.Length, true, true);
            Content.Position = content.Length;
            FileChangeTime = changeTime;
        }

        public MemoryStream Content { get; }
        public DateTime FileChangeTime { get; }
    }

    /// <summary>Children, creation, removal and renaming shared by volumes and directories.</summary>
    public abstract class MComFileContainer : IMComFileContainer
    {
        protected readonly FileService Service;

        protected MComFileContainer(FileService service)
        {
            Service = service;
        }

        protected abstract ControllerPath ContainerPath { get; }

        public Task<IEnumerable<IMComFile>> RetrieveChildrenAsync()
        {
            return Task.Run<IEnumerable<IMComFile>>(() => Service.Link.Request("LIST", ContainerPath.QualifiedPath)
                .Where(s => s.Length > 0).Select(s => (IMComFile)new MComFile(Service, MComFileInfo.Parse(s))).ToList());
        }

        public Task<IEnumerable<IMComFile>> Children()
        {
            return RetrieveChildrenAsync();
        }

        public virtual Task UpdateAsync()
        {
            return RetrieveChildrenAsync();
        }

        public Task<IMComFile> CreateDirectoryAsync(ControllerPath path)
        {
            return Task.Run<IMComFile>(() =>
            {
                Service.Link.Request("MKDIR", path.QualifiedPath);
                return new MComFile(Service, path, true);
            });
        }

        public Task<int> RemoveFileAsync(ControllerPath path)
        {
            return Service.DeleteFileAsync(path, false);
        }

        public Task<int> RenameAsync(ControllerPath from, ControllerPath to)
        {
            return Task.Run(() =>
            {
                Service.Link.Request("RENAME", from.QualifiedPath, to.QualifiedPath);
                return 0;
            });
        }
    }

    public class VolumeInfo : IVolumeInfo
    {
        public ControllerPath MountedOn { get; set; }
        public FileSystem FilesystemType { get; set; }
        public long SizeBytes { get; set; }
        public long UsedBytes { get; set; }
    }

    public class Volume : MComFileContainer, IVolume
    {
        public Volume(FileService service, VolumeInfo info) : base(service)
        {
            Info = info;
        }

        internal VolumeInfo Info { get; set; }

        public IVolumeInfo VolumeInfo
        {
            get { return Info; }
        }

        protected override ControllerPath ContainerPath
        {
            get { return Info.MountedOn; }
        }
    }

    public class MComFile : MComFileContainer, IMComFile
    {
        private readonly ControllerPath _path;
        private readonly bool _isDirectory;
        private MComFileInfo _info;

        public MComFile(FileService service, ControllerPath path, bool isDirectory) : base(service)
        {
            _path = path;
            _isDirectory = isDirectory;
        }

        public MComFile(FileService service, MComFileInfo info) : this(service, info.Path, info.IsDirectory)
        {
            _info = info;
        }

        protected override ControllerPath ContainerPath
        {
            get { return _path; }
        }

        /// <summary>The file's information as the controller reports it; read again after InvalidateContent.</summary>
        public Task<IMComFileInfo> FileInfo
        {
            get
            {
                var info = _info;
                if (info != null)
                    return Task.FromResult<IMComFileInfo>(info);
                return Task.Run<IMComFileInfo>(() => _info = MComFileInfo.Parse(Service.Link.Request("STAT", _path.QualifiedPath)[0]));
            }
        }

        private MComFileInfo Info
        {
            get
            {
                try
                {
                    return (MComFileInfo)FileInfo.Result;
                }
                catch (AggregateException)
                {
                    return null;
                }
            }
        }

        public bool IsDirectory
        {
            get { return _info != null ? _info.IsDirectory : _isDirectory; }
        }

        public ulong FileSize
        {
            get { var info = Info; return info != null ? info.Size : 0; }
        }

        public uint FileCrc32
        {
            get { var info = Info; return info != null ? info.Crc32 : 0; }
        }

        public DateTime FileChangeTime
        {
            get { var info = Info; return info != null ? info.ChangeTime : DateTime.MinValue; }
        }

        public IVolume Volume
        {
            get { return Service.VolumeOf(_path); }
        }

        public IMComFile ParentFile
        {
            get { return _path.Folders == null ? null : new MComFile(Service, _path.Parent, true); }
        }

        public void InvalidateContent()
        {
            _info = null;
        }

        public override Task UpdateAsync()
        {
            InvalidateContent();
            return FileInfo;
        }
    }

    public class FileService : IFileService
    {
        private readonly ConnectionService _connectionService;
        private List<IVolume> _volumes = new List<IVolume>();

        public FileService(ConnectionService connectionService)
        {
            _connectionService = connectionService;
        }

        internal ControllerLink Link
        {
            get { return _connectionService.Link; }
        }

        public IEnumerable<IVolume> GetVolumes()
        {
            return _volumes.ToList();
        }

        internal IVolume VolumeOf(ControllerPath path)
        {
            var volume = _volumes.FirstOrDefault(v => v.VolumeInfo.MountedOn.Volume.Equals(path.Volume, StringComparison.OrdinalIgnoreCase));
            if (volume == null)
            {
                RetrieveVolumesAsync().Wait();
                volume = _volumes.FirstOrDefault(v => v.VolumeInfo.MountedOn.Volume.Equals(path.Volume, StringComparison.OrdinalIgnoreCase));
            }
            return volume;
        }

        /// <summary>Reads the mounted volumes; a volume seen before keeps its object.</summary>
        public Task<IEnumerable<IVolume>> RetrieveVolumesAsync()
        {
            return Task.Run<IEnumerable<IVolume>>(() =>
            {
                var volumes = new List<IVolume>();
                foreach (var entry in Link.Request("VOLUMES").Where(s => s.Length > 0))
                {
                    var f = entry.Split('|');
                    var info = new VolumeInfo
                    {
                        MountedOn = new ControllerPath(f[0] + ":"),
                        FilesystemType = f[1] == "FAT32" ? FileSystem.Fat32 : f[1] == "FAT" ? FileSystem.Fat : FileSystem.Unknown,
                        SizeBytes = long.Parse(f[2], CultureInfo.InvariantCulture),
                        UsedBytes = long.Parse(f[3], CultureInfo.InvariantCulture)
                    };
                    var known = (Volume)_volumes.FirstOrDefault(v => v.VolumeInfo.MountedOn.Volume == f[0]);
                    if (known != null)
                    {
                        known.Info = info;
                        volumes.Add(known);
                    }
                    else
                        volumes.Add(new Volume(this, info));
                }
                _volumes = volumes;
                return volumes;
            });
        }

        public Task<IMComFile> GetMComFile(ControllerPath path, bool isDirectory)
        {
            return Task.FromResult<IMComFile>(new MComFile(this, path, isDirectory));
        }

        public bool RetrieveFileExists(ControllerPath path)
        {
            try
            {
                Link.Request("STAT", path.QualifiedPath);
                return true;
            }
            catch (MComException e)
            {
                if (e.Code == SimulatedController.ErrFileNotFound)
                    return false;
                throw new AggregateException(e);
            }
        }

        public Task<bool> RetrieveFileExistsAsync(ControllerPath path)
        {
            return Task.Run(() => RetrieveFileExists(path));
        }

        /// <summary>Downloads a file; progress is reported at start and end.</summary>
        public Task<IFileDownloadContent> RetrieveFileContentAsync(ControllerPath path, CancellationToken token, FileOperationEventHandler progress)
        {
            return Task.Run<IFileDownloadContent>(() =>
            {
                var info = MComFileInfo.Parse(Link.Request("STAT", path.QualifiedPath)[0]);
                progress?.Invoke(path.QualifiedPath, (uint)info.Size, FileOperationState.Started, 0);
                token.ThrowIfCancellationRequested();
                var content = Convert.FromBase64String(Link.Request("READ", path.QualifiedPath)[0]);
                progress?.Invoke(path.QualifiedPath, (uint)content.Length, FileOperationState.Progress, content.Length);
                progress?.Invoke(path.QualifiedPath, (uint)content.Length, FileOperationState.Finished, content.Length);
                return new FileDownloadContent(content, info.ChangeTime);
            }, token);
        }

        public Task<IFileDownloadContent> RetrieveFastFileContentAsync(ControllerPath path, CancellationToken token, FileOperationEventHandler progress)
        {
            if (path.IsVolumeRoot || new MComFile(this, path, false).IsDirectory)
                return Task.FromResult<IFileDownloadContent>(new FileDownloadContent(new byte[0], DateTime.UtcNow));
            return RetrieveFileContentAsync(path, token, progress);
        }

        public Task<IFileDownloadContent> RetrieveFileContentAsyncForUec3(string path, CancellationToken token, FileOperationEventHandler progress)
        {
            return RetrieveFileContentAsync(new ControllerPath(path), token, progress);
        }

        public Task<string> RetrieveGroupsFileContentMaster5()
        {
            return Task.Run(() => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Link.Request("READ", "A:\\groups.gz")[0])));
        }

        public Task<IMComFileInfo> CreateFileAsync(ControllerPath path)
        {
            return Task.Run<IMComFileInfo>(() =>
            {
                Link.Request("WRITE", path.QualifiedPath, "");
                return MComFileInfo.Parse(Link.Request("STAT", path.QualifiedPath)[0]);
            });
        }

        public Task<int> DeleteFileAsync(ControllerPath path, bool isDirectory)
        {
            return Task.Run(() =>
            {
                Link.Request("DELETE", path.QualifiedPath);
                return 0;
            });
        }

        public Task<int> CopyFileAsync(ControllerPath source, ControllerPath target)
        {
            return Task.Run(() =>
            {
                Link.Request("COPY", source.QualifiedPath, target.QualifiedPath);
                return 0;
            });
        }

        /// <summary>Uploads a local file, replacing one of the same name; a missing target directory is refused.</summary>
        public Task<int> SendFileForceAsync(ControllerPath localPath, ControllerPath controllerPath, CancellationToken token, FileOperationEventHandler progress)
        {
            return Task.Run(() =>
            {
                var content = File.ReadAllBytes(localPath.QualifiedPath);
                progress?.Invoke(localPath.QualifiedPath, (uint)content.Length, FileOperationState.Started, 0);
                token.ThrowIfCancellationRequested();
                Link.Request("WRITE", controllerPath.QualifiedPath, Convert.ToBase64String(content));
                progress?.Invoke(localPath.QualifiedPath, (uint)content.Length, FileOperationState.Finished, content.Length);
                return content.Length;
            }, token);
        }

        public Task<int> RetrieveTotalMessageCount()
        {
            return Task.Run(() => Link.Request("MESSAGES").Count(s => s.Length > 0));
        }

        public Task<int> ClearMessageStack()
        {
            return Task.Run(() =>
            {
                Link.Request("ACTION", ControllerLink.ToB64("msgstack /c"));
                return 0;
            });
        }
    }
}
