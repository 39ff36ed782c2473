/*
 * Stdcall callback delivering the system code as a BSTR string, together with an error object from
 * the retrieval.
 */
using Welvalia.MCom.MComSculi.Connection;
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Connection
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveSystemCodeEvent([param: MarshalAs(UnmanagedType.BStr)]String systemCode, IMComSculiRunTimeError error);
}
