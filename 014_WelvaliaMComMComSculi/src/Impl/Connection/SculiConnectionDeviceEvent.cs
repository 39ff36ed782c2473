/*
 * Stdcall callback of the connection scanner, passing detected devices as a SAFEARRAY of
 * IMComSculiConnectionDevice.
 */
using Welvalia.MCom.MComSculi.Impl.Utility;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SculiConnectionDeviceEvent([param: MarshalAs(UnmanagedType.SafeArray)]IMComSculiConnectionDevice[] devices);
}
