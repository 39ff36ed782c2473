/*
 * Presents a single peer file as a Sculi file provider file. Like the directory class, it holds
 * the peer, the shared SculiFileProviderWrapper and a PeerRegistry. Nearly every member delegates
 * to the wrapper together with the peer. Size, content stream and CRC32 are fetched from the
 * wrapper on each access and never stored here. WriteTime is the one value taken from the peer
 * directly.
 */
using System;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    internal class SculiFileProviderFile : ISculiFileProviderItem, ISculiFileProviderFile, ISculiFileProviderLazyItem
    {
        private readonly IMComFile _peer;
        private readonly SculiFileProviderWrapper _fileProviderWrapper;
        private PeerRegistry _peerRegistry;

        public SculiFileProviderFile(IMComFile peer, SculiFileProviderWrapper fileProviderWrapper,
                                     PeerRegistry peerRegistry)
        {
            _peer = peer;
            _fileProviderWrapper = fileProviderWrapper;
            _peerRegistry = peerRegistry;
        }

        #region ISculiFileProviderItem Members

        /// <summary>
        /// Explicit interface implementation that returns the public WriteTime.
        /// </summary>
        object ISculiFileProviderItem.WriteTime
        {
            get
            {
                return WriteTime;
            }
        }

        public ISculiAsyncFileOperation Delete()
        {
            return _fileProviderWrapper.Delete(_peer);
        }

        public bool AcceptCopyFrom(ISculiFileProviderItem src)
        {
            return _fileProviderWrapper.AcceptCopyFrom(src);
        }

        public ISculiAsyncFileOperation CopyTo(ISculiFileProviderItem targetFolder)
        {
            // The destination is the target folder's FullPath joined directly to its Name.
            return _fileProviderWrapper.CopyTo(targetFolder.FullPath + targetFolder.Name, _peer, true);
        }

        public string Name
        {
            get
            {
                return _fileProviderWrapper.Name(_peer);
            }
            set
            {
                _fileProviderWrapper.RenameFile(_peer, value);
            }
        }

        public object WriteTime
        {
            get
            {
                // Converts the peer's file change time into a Unix timestamp, boxed as object.
                return FileUtility.FileTimeToUnixTimeStamp(_peer.FileChangeTime);
            }
        }

        /// <summary>
        /// Every file reports itself as writable and deletable without checking the peer.
        /// </summary>
        public bool Writeable
        {
            get
            {
                return true;
            }
        }

        public bool Deleteable
        {
            get
            {
                return true;
            }
        }

        public string FullPath
        {
            get
            {
                return _fileProviderWrapper.FullPath(_peer);
            }
        }

        public ISculiFileProviderVolume Volume
        {
            get
            {
                // Looks up the volume wrapper in the registry each time this property is read.
                return _peerRegistry.GetVolumeWrapper(_peer.Volume, _fileProviderWrapper);
            }
        }

        #endregion

        #region ISculiFileProviderFile Members

        public ulong Size
        {
            get
            {
                return _fileProviderWrapper.GetFileSize(_peer);
            }
        }

        /// <summary>
        /// Explicit interface implementation that goes through the public Stream property, so both
        /// return the wrapper's stream.
        /// </summary>
        object ISculiFileProviderFile.Stream
        {
            get
            {
                return Stream;
            }
        }

        public object Stream
        {
            get
            {
                return _fileProviderWrapper.GetStream(_peer);
            }
        }

        public uint CRC32
        {
            get
            {
                // Asks the wrapper each time, so the value reflects the current peer state.
                return _fileProviderWrapper.FileCrc32(_peer);
            }
        }

        #endregion

        #region ISculiFileProviderLazyItem Members

        public ISculiAsyncFileOperation ForceLoad(bool recursive)
        {
            // Only the recursive flag reaches the wrapper; the peer is not passed.
            return _fileProviderWrapper.ForceLoad(recursive);
        }

        #endregion
    }
}
