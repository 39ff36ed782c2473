/*
 * Stdcall callback reporting a system info retrieval error as an error object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveSystemInfoEvent(IMComSculiRunTimeError error);
}
