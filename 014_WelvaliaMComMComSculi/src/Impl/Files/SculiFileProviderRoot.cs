/*
 * Exposes a mounted volume as the root directory of the Sculi file-provider interfaces, so callers
 * can list, count and create children and read the root's name and path. Listing and creation are
 * passed on to the shared SculiFileProviderWrapper. Each child or volume object handed back comes
 * from the PeerRegistry for that wrapper. Item operations that make no sense for a volume root,
 * such as deleting, copying or reading write time, throw NotSupportedException.
 */
using System;
using System.Linq;
using Welvalia.MCom.CommunicationLayer.Util;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.Sculi;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    internal class SculiFileProviderRoot : ISculiFileProviderDirectory, ISculiFileProviderItem, ISculiFileProviderLazyItem
    {
        private IVolume _volume;
        private readonly SculiFileProviderWrapper _fileProviderWrapper;
        private PeerRegistry _peerRegistry;

        /// <summary>
        /// Blocks the calling thread until RetrieveChildrenAsync completes, then copies the
        /// children into a list so that index picks the child at that position; for example, index
        /// 0 gives the first child. The children are fetched again on every call, so an index
        /// refers to the order returned by that fetch.
        /// </summary>
        public ISculiFileProviderItem Item(int index)
        {
            var childrenAsync = _volume.RetrieveChildrenAsync();
            childrenAsync.Wait();
            var list = childrenAsync.Result.ToList();
            try
            {
                return _peerRegistry.GetFileItemWrapper(list[index], _fileProviderWrapper);
            }
            catch (AggregateException e)
            {
                // Only an AggregateException raised inside the try is turned into an application
                // exception, and its message names the requested index.
                DispatchSculiMessage.ThrowApplicationException(e, "Could not find ISculiFileProviderItem for index " + index + ".");
            }
            return null;
        }

        #region ISculiFileProviderDirectory

        /// <summary>
        /// Does the same lookup as Item, but reads the children through Children().Result instead
        /// of an explicit Wait.
        /// </summary>
        public ISculiFileProviderItem Item2(int index)
        {
            var list = _volume.Children().Result.ToList();
            try
            {
                return _peerRegistry.GetFileItemWrapper(list[index], _fileProviderWrapper);
            }
            catch (AggregateException e)
            {
                DispatchSculiMessage.ThrowApplicationException(e, "Could not find ISculiFileProviderItem for index " + index + ".");
            }
            return null;
        }

        public ISculiFileProviderDirectory CreateDirectory(string filePath)
        {
            return _fileProviderWrapper.CreateDirectoryAsync(_volume, filePath);
        }

        /// <summary>
        /// Unlike CreateDirectory, this does not pass the volume on; the wrapper receives only the
        /// path.
        /// </summary>
        public ISculiFileProviderFile CreateFile(string filePath)
        {
            return _fileProviderWrapper.CreateFileSync(filePath);
        }

        public void DownLoadDirectory(string cfCard, string DirSource, string DirDest, int CallbackPointer)
        {
            _fileProviderWrapper.CopyDirectory(cfCard, DirSource, DirDest, CallbackPointer);
        }

        /// <summary>
        /// The wrapper counts the children of this volume on each read, and nothing is cached here.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return _fileProviderWrapper.ItemCount(_volume);
            }
        }

        public int ItemsCount2
        {
            get
            {
                return _fileProviderWrapper.ItemCount2(_volume);
            }
        }

        #endregion

        #region ISculiFileProviderItem

        /// <summary>
        /// A volume root cannot be deleted or copied, so these three members throw
        /// NotSupportedException.
        /// </summary>
        public ISculiAsyncFileOperation Delete()
        {
            throw new NotSupportedException();
        }

        public bool AcceptCopyFrom(ISculiFileProviderItem Src)
        {
            throw new NotSupportedException();
        }

        public ISculiAsyncFileOperation CopyTo(ISculiFileProviderItem Tgt)
        {
            throw new NotSupportedException();
        }

        public string Name
        {
            get
            {
                return _volume.VolumeInfo.MountedOn.Name;
            }
            // Any assignment raises an application exception through DispatchSculiMessage, and the
            // name is never changed.
            set
            {
                MComException exception = new MComException(new MComRuntimeError(CommunicationError.FolderAlreadyExists));
                DispatchSculiMessage.ThrowApplicationException(exception, "A volume cannot be renamed");
            }
        }

        public object WriteTime
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The explicit interface implementation forwards to the public property, so reading it
        /// through ISculiFileProviderItem also throws NotSupportedException.
        /// </summary>
        object ISculiFileProviderItem.WriteTime
        {
            get
            {
                return WriteTime;
            }
        }

        public bool Writeable
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool Deleteable
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string FullPath
        {
            get
            {
                return _volume.VolumeInfo.MountedOn.QualifiedPath;
            }
        }

        public ISculiFileProviderVolume Volume
        {
            get
            {
                return _peerRegistry.GetVolumeWrapper(_volume, _fileProviderWrapper);
            }
        }

        #endregion

        #region ISculiFileProviderLazyItem

        public ISculiAsyncFileOperation ForceLoad(bool Recursive)
        {
            return _fileProviderWrapper.ForceLoad(Recursive);
        }

        #endregion

        public SculiFileProviderRoot(IVolume volume, SculiFileProviderWrapper fileProviderWrapper, PeerRegistry peerRegistry)
        {
            _volume = volume;
            _fileProviderWrapper = fileProviderWrapper;
            _peerRegistry = peerRegistry;
        }
    }
}
