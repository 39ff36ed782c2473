/*
 * Stdcall callback delivering file content as a BSTR, with an integer progress value and an error
 * object.
 */
using System;
using System.Runtime.InteropServices;
using Welvalia.MCom.MComSculi.Connection;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveFileContentEvent([param: MarshalAs(UnmanagedType.BStr)]String content, int progress, IMComSculiRunTimeError error);
}
