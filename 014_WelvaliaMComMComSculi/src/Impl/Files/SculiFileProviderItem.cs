/*
 * Presents one IMComFile as a single COM item that can act as a file, a directory, or a lazily
 * loaded item. Nearly every member forwards to the shared SculiFileProviderWrapper and passes the
 * wrapped file as the subject. The wrapper therefore performs the actual operations. This object
 * holds only the peer, the wrapper, and the registry used to resolve its volume.
 */
using System;
using System.Dynamic;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    /// <summary>
    /// Implements all four item interfaces at once, so one object can be handed out wherever any of
    /// them is expected.
    /// </summary>
    internal class SculiFileProviderItem : ISculiFileProviderFile, ISculiFileProviderDirectory, ISculiFileProviderItem, ISculiFileProviderLazyItem
    {
        private readonly IMComFile _peer;
        private readonly SculiFileProviderWrapper _fileProviderWrapper;
        /// <summary>
        /// Used only by Volume, to get a cached volume wrapper.
        /// </summary>
        private PeerRegistry _peerRegistry;

        public SculiFileProviderItem(IMComFile peer, SculiFileProviderWrapper fileProviderWrapper, PeerRegistry peerRegistry)
        {
            _peer = peer;
            _fileProviderWrapper = fileProviderWrapper;
            _peerRegistry = peerRegistry;
        }

        public ISculiFileProviderItem Item(int index)
        {
            return _fileProviderWrapper.MComFile(_peer, index);
        }

        public ISculiFileProviderItem Item2(int index)
        {
            return _fileProviderWrapper.MComFile2(_peer, index);
        }


        public ISculiFileProviderDirectory CreateDirectory(string filePath)
        {
            // Only a directory can receive new entries. For a file, an InvalidFileHandling error
            // goes to DispatchSculiMessage.ThrowApplicationException, and null is returned if that
            // call comes back.
            if (_peer.IsDirectory)
            {
                return _fileProviderWrapper.CreateDirectoryAsync(_peer, filePath);                
            }
            else
            {
                MComException failure = new MComException(new MComRuntimeError(CommunicationError.InvalidFileHandling));
                DispatchSculiMessage.ThrowApplicationException(failure, "Error could not delete file.");
            }

            return null;
        }

        public ISculiFileProviderFile CreateFile(string filePath)
        {
            if (_peer.IsDirectory)
            {
                // Unlike CreateDirectory, only the path is passed and the peer is not.
                return _fileProviderWrapper.CreateFileSync(filePath);                      
            }
            else
            {
                MComException failure = new MComException(new MComRuntimeError(CommunicationError.InvalidFileHandling));
                DispatchSculiMessage.ThrowApplicationException(failure, "Error could not delete file.");
            }

            return null;
        }

        public void DownLoadDirectory(string cfCard, string DirSource, string DirDest, int CallbackPointer)
        {
            _fileProviderWrapper.CopyDirectory(cfCard, DirSource, DirDest, CallbackPointer);
        }

        public Int32 ItemsCount => _fileProviderWrapper.ItemCount(_peer);

        public Int32 ItemsCount2 => _fileProviderWrapper.ItemCount2(_peer);

        public ISculiAsyncFileOperation Delete()
        {
            return _fileProviderWrapper.Delete(_peer);
        }

        public Boolean AcceptCopyFrom(ISculiFileProviderItem src)
        {
            return _fileProviderWrapper.AcceptCopyFrom(src);
        }

        public ISculiAsyncFileOperation CopyTo(ISculiFileProviderItem targetFolder)
        {
            // The target is built by plain concatenation with no separator added. For example,
            // FullPath /a/ and Name b give /a/b, so FullPath must already end in a separator.
            return _fileProviderWrapper.CopyTo(targetFolder.FullPath + targetFolder.Name, _peer, true);
        }

        public String Name
        {
            get { return _fileProviderWrapper.Name(_peer); }
            // Assigning Name stores nothing here; it renames the file through the wrapper.
            set { _fileProviderWrapper.RenameFile(_peer, value); }
        }

        /// <summary>
        /// Converted from the peer's FileChangeTime to a Unix timestamp on every read.
        /// </summary>
        public Object WriteTime => FileUtility.FileTimeToUnixTimeStamp(_peer.FileChangeTime);

        /// <summary>
        /// Fixed values that are not checked against the device.
        /// </summary>
        public Boolean Writeable => true;
        public Boolean Deleteable => true;
        public String FullPath => _fileProviderWrapper.FullPath(_peer);

        /// <summary>
        /// Repeated reads for the same mount point return the registry's cached volume wrapper.
        /// </summary>
        public ISculiFileProviderVolume Volume => _peerRegistry.GetVolumeWrapper(_peer.Volume, _fileProviderWrapper);

        public ISculiAsyncFileOperation ForceLoad(bool recursive)
        {
            // Forwards only the recursive flag; the peer is not passed.
            return _fileProviderWrapper.ForceLoad(recursive);
        }

        public UInt64 Size => _fileProviderWrapper.GetFileSize(_peer);


        public Object Stream => _fileProviderWrapper.GetStream(_peer);

        public UInt32 CRC32 => _fileProviderWrapper.FileCrc32(_peer);

        /// <summary>
        /// These explicit interface members return the public ones, so both views give the same
        /// value.
        /// </summary>
        Object ISculiFileProviderFile.Stream => Stream;

        Object ISculiFileProviderItem.WriteTime => WriteTime;



    }
}
