/*
 * Stdcall callback reporting the outcome of a baudrate change as an error object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SetBaudrateEvent(IMComSculiRunTimeError error);
}
