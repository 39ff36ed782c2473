/*
 * Stdcall download progress callback giving the current and total sizes as 32-bit integers.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Messages
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveMessagesUec3DownloadEvent(Int32 currentDownloadSize, Int32 totalDownloadSize);
}
