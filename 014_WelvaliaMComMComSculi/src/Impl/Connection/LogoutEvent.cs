/*
 * Stdcall callback signature for a logout notification, carrying only an error object.
 */
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;
namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public delegate void LogoutEvent(IMComSculiRunTimeError error);
}
