/*
 * Parameterless stdcall callback signalling that reading LIDAT devices was cancelled.
 */
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void SetGetDevicesCancelledEvent();
}
