/*
 * Declares a COM dual interface for reading, acknowledging and erasing an event table. XmlEvents
 * returns the table as one XML string, and ReadEventTable reports success as a VARIANT_BOOL. The
 * two async methods start reads over an index range and return an ISculiEventTableAsyncRead
 * through an out parameter. AcknowledgeSupported and EraseSupported are flags a caller can check
 * before calling Acknowledge or Erase.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("7908E46B-592F-47FD-86A2-D42F3AD5FFE7"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISculiEventTableProvider
    {
        [DispId(0x65)]
        string XmlEvents { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(110)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool ReadEventTable();
        /// <summary>
        /// Result is an out parameter marshalled as Interface, so the caller receives a typed
        /// ISculiEventTableAsyncRead and no prior value is sent in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6f)]
        void AsyncReadHistoryEvents([In] int KnownFromStackIndex, [In] int KnownToStackIndex, [MarshalAs(UnmanagedType.Interface)] out ISculiEventTableAsyncRead Result);
        [DispId(0x70)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AsyncReadNewHistoryEvents([In] int KnownFromStackIndex, [In] int KnownToStackIndex, [MarshalAs(UnmanagedType.Interface)] out ISculiEventTableAsyncRead Result);
        /// <summary>
        /// AcknowledgeSupported (120) and EraseSupported (130) are getter-only. Each pairs with the
        /// method one dispatch id above it: Acknowledge at 0x79 (121) and Erase at 0x83 (131).
        /// </summary>
        [DispId(120)]
        bool AcknowledgeSupported { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(120)] get; }
        [DispId(0x79)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Acknowledge([In] int FromStackIndex, [In] int ToStackIndex);
        [DispId(130)]
        bool EraseSupported { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(130)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x83)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool Erase();
        /// <summary>
        /// MessageCount is a read-only int property at DispId 140.
        /// </summary>
        [DispId(140)]
        int MessageCount { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(140)] get; }
    }
}
