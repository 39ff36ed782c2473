/*
 * Declares the COM view of a file on a provider volume: an unsigned 64-bit Size, the content as a
 * raw COM object and a 32-bit CRC32. A file reached through a directory index or a path is cast
 * from the item interface to this one to read these values.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("495F366E-16C1-464E-8E76-75DD021D6E54")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiFileProviderFile {
        [System.Runtime.InteropServices.DispId(101)]
        ulong Size {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            get;
        }

        /// <summary>
        /// Stream arrives as an IUnknown pointer wrapped into a plain object. Callers cast it to
        /// the COM interface they expect, and that cast performs QueryInterface on the native
        /// object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102)]
        object Stream {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            get;
        }

        [System.Runtime.InteropServices.DispId(120)]
        uint CRC32 {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(120)]
            get;
        }
    }
}
