/*
 * Stdcall callback delivering retrieved messages as one BSTR string, together with an error
 * object.
 */
using Welvalia.MCom.MComSculi.Connection;
using System;
using System.Runtime.InteropServices;

namespace Welvalia.MCom.MComSculi.Impl.Messages
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RetrieveMessagesEvent([param: MarshalAs(UnmanagedType.BStr)] String messages, IMComSculiRunTimeError error);
}
