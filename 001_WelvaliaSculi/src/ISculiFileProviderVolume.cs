/*
 * Declares the COM view of one storage volume: name, drive and file system types, raw flags,
 * serial number and space figures, plus mount, unmount and format calls. Volumes come from the
 * provider's indexer and from each item's Volume property. Root leads into the directory
 * interface, so a walk runs from provider to volume to root directory to items. FileProvider leads
 * from the volume back up to the provider.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("35E9C52E-A3C8-4ED1-B760-79469233068B")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiFileProviderVolume {
        [System.Runtime.InteropServices.DispId(100)]
        string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(100)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// DriveType and FileSystemType are enums marshalled as their underlying integer. A native
        /// value with no matching named member still converts and simply shows as a number.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110)]
        TSculiDriveType DriveType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            get;
        }

        [System.Runtime.InteropServices.DispId(120)]
        TSculiFileSystemType FileSystemType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(120)]
            get;
        }

        /// <summary>
        /// Flags is a raw uint with no enum, so its bits are tested against masks. This interface
        /// defines none.
        /// </summary>
        [System.Runtime.InteropServices.DispId(130)]
        uint Flags {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(130)]
            get;
        }

        /// <summary>
        /// This SerialNumber is unsigned, while ISculiHardwareModule.SerialNumber is a signed int,
        /// so the two are not interchangeable without a cast.
        /// </summary>
        [System.Runtime.InteropServices.DispId(140)]
        uint SerialNumber {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(140)]
            get;
        }

        /// <summary>
        /// Size, AvailableSpace and UsedSpace are ulong, so caller arithmetic on them wraps instead
        /// of going negative. For example, 100 - 120 in an unchecked ulong context gives
        /// 18446744073709551596, so compare before subtracting.
        /// </summary>
        [System.Runtime.InteropServices.DispId(150)]
        ulong Size {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(150)]
            get;
        }

        [System.Runtime.InteropServices.DispId(151)]
        ulong AvailableSpace {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(151)]
            get;
        }

        [System.Runtime.InteropServices.DispId(152)]
        ulong UsedSpace {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(152)]
            get;
        }

        /// <summary>
        /// Root is the entry point into the directory tree of this volume, typed as the directory
        /// interface so its items and create calls are available at once.
        /// </summary>
        [System.Runtime.InteropServices.DispId(200)]
        ISculiFileProviderDirectory Root {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(200)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(210)]
        ISculiFileProvider FileProvider {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(210)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// MountVolume and UnmountVolume return void, so their only result is normal return or an
        /// exception from a failing HRESULT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(300)]
        void MountVolume();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(310)]
        void UnmountVolume();

        /// <summary>
        /// FormatVolume takes the same enum type that FileSystemType returns, so a value read from
        /// one volume can be passed here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(330)]
        void FormatVolume([System.Runtime.InteropServices.In] TSculiFileSystemType Value);
    }
}
