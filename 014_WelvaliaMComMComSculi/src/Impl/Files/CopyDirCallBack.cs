/*
 * Stdcall directory copy progress callback: a BSTR directory name, a count, an index and an out
 * cancel flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Files
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void CopyDirCallBack([param: MarshalAs(UnmanagedType.BStr)] String Directory, Int32 Count, Int32 Index, out bool Canceled);
}
