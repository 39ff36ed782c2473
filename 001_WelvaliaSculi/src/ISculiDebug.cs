/*
 * Declares a COM dual interface with a single method at DispId 100 that takes no arguments,
 * returns nothing and is forwarded to the COM object.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("8697AEFB-75C3-473A-9AAA-7CEDA2751279"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISculiDebug
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(100)]
        void ShowDebug();
    }
}
