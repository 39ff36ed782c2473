/*
 * Stdcall callback delivering LIDAT modem devices as a SAFEARRAY of ISculiLidatDevice, together
 * with an error object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SetGetLidatModemsEvent([param: MarshalAs(UnmanagedType.SafeArray)]ISculiLidatDevice[] devices, IMComSculiRunTimeError error);
}
