/*
 * Parameterless stdcall callback signalling that a port connection scan has finished.
 */
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void PortScannerFinishEvent();
}
