/*
 * Stdcall callback that reports a file handling failure as an error object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void FileHandlingExceptionEvent(IMComSculiRunTimeError error);
}
