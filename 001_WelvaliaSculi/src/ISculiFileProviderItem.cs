/*
 * Declares the common COM view of any entry on a provider volume: its name, write time, writeable
 * and deleteable flags, full path and owning volume, plus delete and copy calls. The provider's
 * FindItem, CopyFromProvider and CopyToProvider, and the directory's Item calls, all take or
 * return this interface. That makes it the type passed between the other file interfaces.
 * Directory and file views are reached from an item by casting.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("BAB4EAE1-80FF-43DF-85DB-71B0D2DD427B")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiFileProviderItem {
        /// <summary>
        /// Getter and setter share DispId 101, which is how IDispatch pairs property get and put.
        /// Assigning Name sends a BSTR to the native object, so it is a call that can fail with an
        /// exception, not a field write.
        /// </summary>
        [System.Runtime.InteropServices.DispId(101)]
        string Name {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// WriteTime is marshalled as a VARIANT and unwrapped into object, so its managed type
        /// depends on the variant type the native side returns. For example, a VT_DATE value
        /// arrives as a DateTime. Check the runtime type before casting.
        /// </summary>
        [System.Runtime.InteropServices.DispId(102)]
        object WriteTime {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Writeable and Deleteable are read-only here, and every read is a fresh call to the
        /// native object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(103)]
        bool Writeable {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(103)]
            get;
        }

        [System.Runtime.InteropServices.DispId(104)]
        bool Deleteable {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(104)]
            get;
        }

        [System.Runtime.InteropServices.DispId(110)]
        string FullPath {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Volume leads from an item to its volume and, through FileProvider there, back to the
        /// provider. So code holding only an item can still reach the provider's copy methods.
        /// </summary>
        [System.Runtime.InteropServices.DispId(120)]
        ISculiFileProviderVolume Volume {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(120)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Delete takes no arguments and returns an operation object instead of a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(130)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiAsyncFileOperation Delete();

        /// <summary>
        /// AcceptCopyFrom is asked of the receiving item with the source passed in. CopyTo is
        /// called on the source with the target passed in. Both take the other side as this same
        /// interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(140)]
        bool AcceptCopyFrom([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ISculiFileProviderItem Src);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(141)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiAsyncFileOperation CopyTo([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ISculiFileProviderItem Tgt);
    }
}
