/*
 * Presents a directory on the peer side as a Sculi file provider directory. It holds the peer
 * file, the shared SculiFileProviderWrapper and a PeerRegistry. Nearly every member forwards to
 * the wrapper together with the peer. Child items, item counts and copies are all resolved by the
 * wrapper rather than by this class. CreateDirectory and CreateFile first check that the peer
 * really is a directory. If it is not, they report InvalidFileHandling through
 * DispatchSculiMessage and return null.
 */
using System;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.MComSculi.Impl.Messages;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    internal class SculiFileProviderDirectory : ISculiFileProviderItem, ISculiFileProviderDirectory, ISculiFileProviderLazyItem
    {
        private readonly IMComFile _peer;
        private readonly SculiFileProviderWrapper _fileProviderWrapper;
        private PeerRegistry _peerRegistry;

        public SculiFileProviderDirectory(IMComFile peer, SculiFileProviderWrapper fileProviderWrapper,
                                          PeerRegistry peerRegistry)
        {
            _peer = peer;
            _fileProviderWrapper = fileProviderWrapper;
            _peerRegistry = peerRegistry;
        }

        #region ISculiFileProviderItem Members

        /// <summary>
        /// Explicit interface implementation that returns the public WriteTime, so both access
        /// paths give the same value.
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
            // The target location is built by joining the folder's FullPath and Name with no
            // separator in between.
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
        /// Reports writable for every directory without querying the peer.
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
                // Looks up the volume wrapper for the peer's volume in the registry on each
                // access.
                return _peerRegistry.GetVolumeWrapper(_peer.Volume, _fileProviderWrapper);
            }
        }

        #endregion

        #region ISculiFileProviderDirectory Members

        /// <summary>
        /// The wrapper maps the index to a child item of this peer; which children an index covers
        /// is decided there.
        /// </summary>
        public ISculiFileProviderItem Item(int index)
        {
            return _fileProviderWrapper.MComFile(_peer, index);
        }

        public ISculiFileProviderItem Item2(int index)
        {
            return _fileProviderWrapper.MComFile2(_peer, index);
        }

        /// <summary>
        /// Creation is only attempted when the peer is a directory.
        /// </summary>
        public ISculiFileProviderDirectory CreateDirectory(string filePath)
        {
            if (_peer.IsDirectory)
            {
                try
                {
                    // The wrapper's asynchronous work can surface errors as an AggregateException;
                    // those are handed to DispatchSculiMessage, and null is returned after it.
                    return _fileProviderWrapper.CreateDirectoryAsync(_peer, filePath);
                }
                catch (AggregateException e)
                {
                    DispatchSculiMessage.ThrowApplicationException(e, "Error could not create directory on a file.");
                    return null;
                }
            }
            else
            {
                // Builds an InvalidFileHandling error for the case where this object wraps a plain
                // file.
                MComException exc = new MComException(new MComRuntimeError(CommunicationError.InvalidFileHandling));
                DispatchSculiMessage.ThrowApplicationException(exc, "Error could not create directory on a file.");
                return null;
            }
        }

        public ISculiFileProviderFile CreateFile(string filePath)
        {
            if (_peer.IsDirectory)
            {
                // Only the path is passed on; the peer is not.
                return _fileProviderWrapper.CreateFileSync(filePath);
            }
            else
            {
                MComException exc = new MComException(new MComRuntimeError(CommunicationError.InvalidFileHandling));
                DispatchSculiMessage.ThrowApplicationException(exc, "Error could not delete file.");
                return null;
            }
        }

        public void DownLoadDirectory(string cfCard, string DirSource, string DirDest, int CallbackPointer)
        {
            // All arguments, including the callback pointer, are passed unchanged to the wrapper's
            // directory copy.
            _fileProviderWrapper.CopyDirectory(cfCard, DirSource, DirDest, CallbackPointer);
        }

        public int ItemsCount
        {
            get
            {
                return _fileProviderWrapper.ItemCount(_peer);
            }
        }

        public int ItemsCount2
        {
            get
            {
                return _fileProviderWrapper.ItemCount2(_peer);
            }
        }

        #endregion

        #region ISculiFileProviderLazyItem Members

        /// <summary>
        /// Only the recursive flag is passed on, not the peer, so the wrapper decides what is
        /// loaded.
        /// </summary>
        public ISculiAsyncFileOperation ForceLoad(bool recursive)
        {
            return _fileProviderWrapper.ForceLoad(recursive);
        }

        #endregion
    }
}
