/*
 * Declares the COM view of a directory on a provider volume. Its entries are read by index against
 * a count, in two separate count-and-index pairs. New subdirectories and files are created by
 * name, and DownLoadDirectory moves a whole directory by path strings. CreateDirectory returns
 * this same interface, so a caller can build a tree by calling again on each object it gets back.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("B5314A81-76F0-4A6C-BD55-598CFECC3E9D")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiFileProviderDirectory {
        [System.Runtime.InteropServices.DispId(101)]
        int ItemsCount {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            get;
        }

        /// <summary>
        /// Use ItemsCount2 with Item2 and ItemsCount with Item. Nothing here ties the two counts
        /// together, so mixing a count from one pair with an index into the other has nothing to
        /// keep the index in range.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102)]
        int ItemsCount2 {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            get;
        }

        /// <summary>
        /// The result is typed as the generic item interface. To reach ISculiFileProviderDirectory
        /// or ISculiFileProviderFile, cast it. On a COM object that cast performs QueryInterface
        /// and throws InvalidCastException if the object lacks the interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(103)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiFileProviderItem Item([System.Runtime.InteropServices.In] int Index);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(104)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiFileProviderItem Item2([System.Runtime.InteropServices.In] int Index);

        /// <summary>
        /// The new directory comes back typed as this interface, so further CreateFile or
        /// CreateDirectory calls can be made on it directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(110)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiFileProviderDirectory CreateDirectory([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DirName);

        /// <summary>
        /// CreateFile hands back the file interface, which exposes Size, Stream and CRC32, rather
        /// than the generic item interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(111)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiFileProviderFile CreateFile([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);

        /// <summary>
        /// All three names go over as BSTRs, and CallbackPointer is passed to native code as a
        /// plain 32-bit int. Unlike the copy methods elsewhere, this returns void, so its only
        /// visible outcomes are side effects or an exception from a failing HRESULT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(112)]
        void DownLoadDirectory([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string cfCard, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DirSource, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string DirDest, [System.Runtime.InteropServices.In] int CallbackPointer);
    }
}
