/*
 * Declares a COM dual interface for named settings; every call is forwarded to the COM object.
 * SettingCount, SettingName and SettingIndex map between positions and names, and the get and set
 * methods take an identifier passed as a VARIANT.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("F652A973-3C01-4C53-9D7E-196CD8E58053")]
    [ComImport]
    public interface ISculiConfigurable
    {
        [DispId(0x65)]
        int SettingCount { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string SettingName([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x67)]
        int SettingIndex([MarshalAs(UnmanagedType.BStr), In] string Name);
        /// <summary>
        /// Id is marshalled as a VARIANT, so the managed argument can be any type the marshaller
        /// converts to a variant, such as an int or a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x68)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSettingValue([MarshalAs(UnmanagedType.Struct), In] object Id);
        [DispId(0x69)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetSettingValue([In, MarshalAs(UnmanagedType.Struct)] object Id, [MarshalAs(UnmanagedType.Struct), In] object Value);
    }
}
