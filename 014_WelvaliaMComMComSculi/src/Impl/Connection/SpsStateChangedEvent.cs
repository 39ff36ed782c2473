/*
 * Stdcall callback for the SPS monitoring provider's state listener, reporting the new connection
 * state and an error object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void SpsStateChangedEvent(MComSculiConnectionState state, IMComSculiRunTimeError error);
}
