/*
 * Declares a COM dual interface with three calls forwarded to the COM object. One takes a filter
 * string and a report string as BSTRs, one takes a tagRECT bounds value, and one takes no
 * arguments.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("B71ADFDC-8671-43ED-B886-12D55AE3FDAF")]
    [ComImport]
    public interface ISculiExtensionConnector
    {
        [DispId(0x65)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RunIntegrationTests([MarshalAs(UnmanagedType.BStr), In] string FilterRegExpr, [MarshalAs(UnmanagedType.BStr), In] string NUnitReport);
        /// <summary>
        /// BoundsRect is a tagRECT passed by value with no MarshalAs, so the COM side receives the
        /// struct's field layout as declared.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)]
        void RunIntegrationTestsGUI([In] tagRECT BoundsRect);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x79)]
        void OnIdle();
    }
}
