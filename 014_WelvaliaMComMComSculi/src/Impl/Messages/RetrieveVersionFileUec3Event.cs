/*
 * Stdcall callback returning the UEC3 version file result as a BSTR string plus an error object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Messages
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveVersionFileUec3Event([param:MarshalAs(UnmanagedType.BStr)] String variables, IMComSculiRunTimeError error);
}
