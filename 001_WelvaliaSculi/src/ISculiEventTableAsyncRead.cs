/*
 * Declares a COM dual interface for the result of an asynchronous event-table read. It reports a
 * known index range, an operation state and the newly read events as an XML string, and each
 * property read is a call forwarded to the COM object.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("F1C0AEEA-5518-477B-9B64-806A0EC3A986"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [ComImport]
    public interface ISculiEventTableAsyncRead
    {
        /// <summary>
        /// The AsyncRead methods of ISculiEventTableProvider take a pair of int bounds and return
        /// this interface through an out parameter.
        /// </summary>
        [DispId(100)]
        int KnownFromIndex { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(100)] get; }
        [DispId(0x65)]
        int KnownToIndex { [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(110)]
        TSculiAsyncOperationState State { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(110)] get; }
        [DispId(120)]
        string XmlNewEvents { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(120)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
