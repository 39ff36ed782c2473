/*
 * Stdcall callback delivering a byte buffer as a SAFEARRAY; it is the managed form of the
 * data-received listener.
 */
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void NativeCallback([param: MarshalAs(UnmanagedType.SafeArray)]byte[] strParam);
}
