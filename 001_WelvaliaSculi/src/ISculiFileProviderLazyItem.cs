/*
 * Declares a single COM method that asks an item to load on demand. The caller chooses Recursive
 * and receives an ISculiAsyncFileOperation for the work.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("802839FD-9331-447B-ABBF-E02A445D8165")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiFileProviderLazyItem {
        /// <summary>
        /// To reach this interface, cast an item to it. On a COM object the cast queries for the
        /// interface and throws InvalidCastException if it is absent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(101)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISculiAsyncFileOperation ForceLoad([System.Runtime.InteropServices.In] bool Recursive);
    }
}
