/*
 * Declares a dispatch-only COM event interface. Because it is InterfaceIsIDispatch, each call is
 * matched by its DispId (0x65 to 0x67), not by vtable order.
 */
namespace Welvalia.Sculi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("2E10CA38-90BE-449B-A208-5BABDBB55365"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FNonExtensible)]
    public interface ISculiEvent
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)]
        void OnFactoriesReady();
        /// <summary>
        /// Cancel is a ref bool, so a handler can set it and the change is returned to the caller
        /// that raised the event.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)]
        void OnQueryPluginDestroy(ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x67)]
        void OnPluginDestroyed();
    }
}
