/*
 * Callback signature for controller agent results that can be marshaled to a native stdcall
 * function pointer; the device array crosses as a SAFEARRAY, with a separate error object.
 */
using Welvalia.MCom.MComSculi.CommunicationSession;
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.CommunicationSession
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ControllerAgentEvent([param: MarshalAs(UnmanagedType.SafeArray)]IControllerAgentDevice[] controllerAgentResult, IMComSculiRunTimeError error);
}
