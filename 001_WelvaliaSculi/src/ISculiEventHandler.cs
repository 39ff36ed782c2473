/*
 * Declares a COM dual interface with one callback that receives an event code and two VARIANT
 * parameters. Both parameters are In, Out by reference, so any value a handler writes into them
 * goes back to the caller.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("CB54CE48-0374-4129-AFAA-8C12019982FB"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISculiEventHandler
    {
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnEvent([In] TSculiPluginEvent Event, [MarshalAs(UnmanagedType.Struct), In, Out] ref object Prm1, [MarshalAs(UnmanagedType.Struct), In, Out] ref object Prm2);
    }
}
