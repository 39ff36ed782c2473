/*
 * Declares the COM view of a hardware stream operation in progress: a state query, total and
 * current byte counts, and a raw buffer pointer. Each member is a separate native call.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("91A11D01-F87E-43FC-85FB-69BE200FE002")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiHardwareStreamAsyncOperation {
        /// <summary>
        /// State is a method, not a property. Each call queries the native object again, so call it
        /// again for a current value instead of keeping an old one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(110)]
        TSculiHardwareStreamAsyncOperationState State();

        /// <summary>
        /// TotalBytes and CurrentBytes are longs. A progress fraction must guard against TotalBytes
        /// being zero and use floating point: 512 of 2048 gives 0 with integer division but 0.25 as
        /// double.
        /// </summary>
        [System.Runtime.InteropServices.DispId(120)]
        long TotalBytes {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(120)]
            get;
        }

        [System.Runtime.InteropServices.DispId(130)]
        long CurrentBytes {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(130)]
            get;
        }

        /// <summary>
        /// Buffer is returned as a bare address. The runtime neither copies the data behind it nor
        /// frees it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(140)]
        System.IntPtr Buffer {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(140)]
            get;
        }
    }

}
