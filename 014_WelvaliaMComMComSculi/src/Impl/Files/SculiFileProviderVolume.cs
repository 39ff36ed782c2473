/*
 * Adapts an IVolume peer to the COM-visible ISculiFileProviderVolume. Name, file system, size and
 * usage are read from the peer's VolumeInfo on each access, while mount, unmount and format are
 * forwarded, together with the peer, to the shared SculiFileProviderWrapper. The root directory is
 * read from the controller on first access, then wrapped and cached. Drive type, flags, serial
 * number and the file provider property throw NotSupportedException. AutoDual exposes the class
 * itself to COM as a dual interface.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using Welvalia.Sculi;
using Welvalia.MCom.SpsMonitoring.Files;
using Welvalia.MCom.SpsMonitoring.Legacy.Files;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    /// <summary>
    /// Provides a SCULI file provider volume class.
    /// </summary>
    [Guid("511A8ADC-26EF-4290-9A3C-45852B9D8DEB")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SculiFileProviderVolume : ISculiFileProviderVolume
    {
        /// <summary>
        /// Cached root; it stays null until Root has completed once.
        /// </summary>
        private ISculiFileProviderDirectory _rootDummy;
        private readonly IVolume _peer;
        private SculiFileProviderWrapper _fileProviderWrapper;
        /// <summary>
        /// Handed on to the SculiFileProviderRoot that Root builds.
        /// </summary>
        private PeerRegistry _peerRegistry;

        public SculiFileProviderVolume(IVolume peer, SculiFileProviderWrapper fileProviderWrapper, PeerRegistry peerRegistry)
        {
            // Contract.Requires calls are compiled only when CONTRACTS_FULL is defined, so these
            // lines state the non-null rule for the arguments without being sure to enforce it.
            Contract.Requires(peer != null);
            Contract.Requires(fileProviderWrapper != null);
            Contract.Requires(peerRegistry != null);

            _peer = peer;
            _fileProviderWrapper = fileProviderWrapper;
            _peerRegistry = peerRegistry;
        }

        public void MountVolume()
        {
            Contract.Requires(_fileProviderWrapper != null);
            
            // The volume does no work itself; the wrapper receives the peer to act on.
            _fileProviderWrapper.MountVolume(_peer);
        }

        public void UnmountVolume()
        {
            Contract.Requires(_fileProviderWrapper != null);

            _fileProviderWrapper.UnmountVolume(_peer);
        }

        public void FormatVolume(TSculiFileSystemType value)
        {
            Contract.Requires(_fileProviderWrapper != null);

            _fileProviderWrapper.FormatVolume(_peer, value);
        }

        public string Name
        {
            get 
            {
                Contract.Requires(_peer != null);
                Contract.Requires(_peer.VolumeInfo != null);
                Contract.Requires(_peer.VolumeInfo.MountedOn != null);
                Contract.Ensures(!String.IsNullOrEmpty(_peer.VolumeInfo.MountedOn.QualifiedPath));

                // Returns the qualified path of the mount point, which the postcondition states is
                // never empty.
                return _peer.VolumeInfo.MountedOn.QualifiedPath; 
            }
        }

        public TSculiDriveType DriveType
        {
            get { throw new NotSupportedException(); }
        }

        public TSculiFileSystemType FileSystemType
        {
            get
            {
                Contract.Requires(_peer != null);
                Contract.Requires(_peer.VolumeInfo != null);

                // Only FAT and FAT32 are mapped; any other file system reports efsUnknown.
                switch (_peer.VolumeInfo.FilesystemType)
                {
                    case FileSystem.Fat:
                        return TSculiFileSystemType.efsFAT;
                    case FileSystem.Fat32:
                        return TSculiFileSystemType.efsFAT32;
                    default:
                        return TSculiFileSystemType.efsUnknown;
                }
            }
        }

        public uint Flags
        {
            get { throw new NotSupportedException(); }
        }

        public uint SerialNumber
        {
            get { throw new NotSupportedException(); }
        }

        public ulong Size
        {
            get 
            {
                Contract.Requires(_peer != null);
                Contract.Requires(_peer.VolumeInfo != null);
                
                return (ulong)_peer.VolumeInfo.SizeBytes;
            }
        }

        public ulong AvailableSpace
        {
            get 
            {
                Contract.Requires(_peer != null);
                Contract.Requires(_peer.VolumeInfo != null);
                Contract.Requires(_peer.VolumeInfo.SizeBytes >= _peer.VolumeInfo.UsedBytes);

                // Free space is size minus used bytes: 1000 and 400 give 600. The precondition
                // requires that used bytes never exceed the size.
                return (ulong)(_peer.VolumeInfo.SizeBytes - _peer.VolumeInfo.UsedBytes);
            }
        }

        public ulong UsedSpace
        {
            get 
            {
                Contract.Requires(_peer != null);
                Contract.Requires(_peer.VolumeInfo != null);
                
                return (ulong)_peer.VolumeInfo.UsedBytes;
            }
        }

        public ISculiFileProviderDirectory Root
        {
            get
            {
                if (_rootDummy == null)
                {
                    try
                    {
                        // The children are read synchronously by blocking on the task; a failed
                        // task surfaces as AggregateException.
                        var result = _peer.RetrieveChildrenAsync();
                        result.Wait();
                    }
                    catch (AggregateException ex)
                    {
                        // If this call throws, _rootDummy stays null and the next access retries
                        // the read.
                        DispatchSculiMessage.ThrowApplicationException(ex, "Could not read root directory from Controller.");
                    }

                    // The read result is not kept here; the root object gets the same peer,
                    // wrapper and registry.
                    _rootDummy = new SculiFileProviderRoot(_peer, _fileProviderWrapper, _peerRegistry);
                }
                return _rootDummy;
            }
        }

        public ISculiFileProvider FileProvider
        {
            get { throw new NotSupportedException(); }
        }

        public ISculiFileProviderFile CreateFile(string fileName)
        {
            // Only the file name reaches the wrapper; this volume's peer is not passed.
            return _fileProviderWrapper.CreateFileSync(fileName);
        }
    }
}
