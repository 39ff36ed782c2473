/*
 * Declares a COM byte stream to hardware. It has a description string, a 64-bit Baudrate, and
 * Write and Read calls that work on unmanaged memory addressed by IntPtr, with sizes as 64-bit
 * values.
 */
namespace Welvalia.Sculi {
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("9CE4BA81-F0B1-430A-836B-65AF2829D52B")]
    [System.Runtime.InteropServices.TypeLibType((short)4160)]
    public interface ISculiHardwareStream {
        [System.Runtime.InteropServices.DispId(110)]
        string Description {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        [System.Runtime.InteropServices.DispId(120)]
        long Baudrate {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(120)]
            get;
        }

        /// <summary>
        /// WriteBuffer is a bare IntPtr, so the runtime copies nothing. The caller owns the memory
        /// and keeps it allocated, and pinned if it comes from a managed array, for the whole call.
        /// WriteBufferSize must not exceed what that memory holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(121)]
        void Write([System.Runtime.InteropServices.In] System.IntPtr WriteBuffer, [System.Runtime.InteropServices.In] long WriteBufferSize);

        /// <summary>
        /// ReadBufferSize is passed by reference in both directions. The caller's value is sent in,
        /// and whatever the native side writes back replaces the caller's variable after the call.
        /// ReadBuffer follows the same ownership rules as WriteBuffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(122)]
        void Read([System.Runtime.InteropServices.In] System.IntPtr ReadBuffer, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Out] ref long ReadBufferSize);
    }

}
