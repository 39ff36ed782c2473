/*
 * Declares a COM dual interface that saves a chosen subset of data to a named file and loads data
 * from a named file. Both calls are forwarded to the COM object.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("31B2A84B-9BCB-4FEA-87B7-39E5F4E318C2"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [ComImport]
    public interface ISculiDataPersistence
    {
        /// <summary>
        /// Subset is a TSculiDataSubset passed by value, and the file name is passed as a BSTR.
        /// </summary>
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveDataAs([In] TSculiDataSubset Subset, [MarshalAs(UnmanagedType.BStr), In] string OutputFileName);
        [DispId(0x65)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadData([MarshalAs(UnmanagedType.BStr), In] string InputFileName);
    }
}
