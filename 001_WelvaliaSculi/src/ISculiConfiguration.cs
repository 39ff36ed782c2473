/*
 * Declares a COM dual interface that exposes a set of directory paths as read-only BSTR
 * properties, plus a settable unit system string and a locale object. Every accessor is forwarded
 * to the COM object, so each read crosses the interop boundary and returns a newly marshalled
 * string.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("C80F42E4-6196-4B56-B080-B6C8EA901C72"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [ComImport]
    public interface ISculiConfiguration
    {
        /// <summary>
        /// The eight directory properties use consecutive dispatch ids from 0x65 to 0x6c (101 to
        /// 108), and all of them are getter-only.
        /// </summary>
        [DispId(0x65)]
        string SculiRootDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x66)]
        string SculiBinDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x67)]
        string SculiLibDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x67)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x68)]
        string SculiDataDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x68)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x69)]
        string SculiXMLSchemaDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x69)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x6a)]
        string SculiPluginsDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6a)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x6b)]
        string SculiTempDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x6b)] get; }
        [DispId(0x6c)]
        string SculiUserDir { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x6c)] get; }
        /// <summary>
        /// UnitSystem is the only property here with a setter. Its getter and setter share DispId
        /// 0xc9 (201), as a COM property get and put pair does.
        /// </summary>
        [DispId(0xc9)]
        string UnitSystem { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xc9)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xc9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Locale returns a typed ISculiLocalizable through UnmanagedType.Interface, so the
        /// marshaller queries for that interface instead of handing back a raw IUnknown.
        /// </summary>
        [DispId(0x12d)]
        ISculiLocalizable Locale { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x12d)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
