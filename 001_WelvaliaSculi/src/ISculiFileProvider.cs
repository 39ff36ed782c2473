/*
 * Declares the COM contract for a file provider. It lists volumes through a count and an indexer,
 * looks items up by path string, and starts copies between its items and plain path strings. Every
 * call passes through the runtime callable wrapper to the native object. Volumes and items come
 * back as pointers to the other Sculi interfaces in this namespace, so an item returned by
 * FindItem can be handed straight to CopyFromProvider or CopyToProvider.
 */
namespace Welvalia.Sculi {
    /// <summary>
    /// ComImport with this GUID binds the interface to an existing COM interface ID. The
    /// TypeLibType flags mark it dual and dispatchable, so members are reached both by vtable slot
    /// in declaration order and by DispId through IDispatch. Reordering, adding or removing members
    /// shifts the slots, and calls then land on the wrong native method.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("F1DB84DC-A8C3-4194-92CF-EF12338D4577")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiFileProvider {
        [System.Runtime.InteropServices.DispId(101)]
        int VolumesCount {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(101)]
            get;
        }

        /// <summary>
        /// IndexerName makes this indexer show up as a member named Volume to reflection and other
        /// .NET languages, while C# callers write provider[i]. The volume is returned as a COM
        /// interface pointer wrapped in a runtime callable wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Volume")]
        [System.Runtime.InteropServices.DispId(102)]
        ISculiFileProviderVolume this[[System.Runtime.InteropServices.In] int Index] {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(102)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Path is marshalled as a BSTR that the runtime allocates for the call and frees
        /// afterwards. The signature does not use PreserveSig, so a failing HRESULT surfaces as an
        /// exception rather than a return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(110)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiFileProviderItem FindItem([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

        /// <summary>
        /// compress has no MarshalAs, so COM interop sends it as a VARIANT_BOOL. The result is an
        /// ISculiAsyncFileOperation interface, not a status value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(111)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiAsyncFileOperation CopyFromProvider([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ISculiFileProviderItem SrcItem, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string TgtPath, [System.Runtime.InteropServices.In] bool compress);

        /// <summary>
        /// This is the mirror of CopyFromProvider: the source is a path string and the target is a
        /// provider item. There is no compress flag in this direction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(112)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiAsyncFileOperation CopyToProvider([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string SrcPath, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ISculiFileProviderItem TgtItem);

        /// <summary>
        /// ItemFound returns only a bool, so no item wrapper is created. Use FindItem when the item
        /// itself is needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(113)]
        bool ItemFound([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);
    }

}
