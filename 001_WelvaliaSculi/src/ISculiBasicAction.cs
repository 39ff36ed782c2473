/*
 * Dual COM interface for one action: an identifier and a description as strings, plus a visibility
 * test and an execute call. Both calls receive the same ISculiPluginsContext, so the result and
 * the run can depend on that context.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [ComImport]
   [Guid("2991B3E8-52CC-40DF-B884-A6FAA648F344")]
   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   public interface ISculiBasicAction
   {
      [DispId(100)]
      string ActionIdentifier
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(100)]
         get;
      }

      [DispId(101)]
      string ActionDescription
      {
         [DispId(101)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [return: MarshalAs(UnmanagedType.BStr)]
         get;
      }

      /// <summary>
      /// The context goes over as an interface pointer, so a managed caller passes the COM object
      /// it holds, and the answer can differ from call to call.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(102)]
      bool ActionVisible([In] [MarshalAs(UnmanagedType.Interface)] ISculiPluginsContext Context);

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(110)]
      void ActionExecute([In] [MarshalAs(UnmanagedType.Interface)] ISculiPluginsContext Context);
   }
}
