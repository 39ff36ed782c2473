/*
 * Declares a COM dual interface for a factory that holds a configuration string and a custom
 * identifier and creates plugin contexts. Configuration and CustomIdentifier are read-write BSTR
 * properties. GetDefaultConfiguration returns a string, and CreateContext takes an ISculi and an
 * automation flag and returns an ISculiPluginsContext.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("07FAF0D4-FC1A-4108-B01E-685D453646E8"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    [ComImport]
    public interface ISculiContextFactory
    {
        [DispId(0x65)]
        string Configuration { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
        [DispId(0x66)]
        string CustomIdentifier { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)] set; }
        /// <summary>
        /// Configure takes a window handle as a plain int and the configuration string by reference
        /// as a BSTR, and reports its outcome as a VARIANT_BOOL.
        /// </summary>
        [DispId(0x68)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Configure([In] int hParentWnd, [MarshalAs(UnmanagedType.BStr), In] ref string aIOConfiguration);
        /// <summary>
        /// AutomationMode goes out as a VARIANT_BOOL, so true reaches the COM side as -1. The
        /// returned context is marshalled as a typed interface.
        /// </summary>
        [DispId(0x6a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISculiPluginsContext CreateContext([In, MarshalAs(UnmanagedType.Interface)] ISculi Sculi, [In, MarshalAs(UnmanagedType.VariantBool)] bool AutomationMode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6b)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDefaultConfiguration();
    }
}
