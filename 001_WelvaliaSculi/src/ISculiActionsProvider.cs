/*
 * Declares a dual COM interface, callable through its vtable or late-bound through IDispatch by
 * the DispIds, that reports how many action records exist, returns one by index, refreshes the set
 * and runs one by index.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [ComImport]
   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   [Guid("ACD304C2-D541-4CB6-BFDD-95505A3F5E4F")]
   public interface ISculiActionsProvider
   {
      [DispId(102)]
      int ActionCount
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(102)]
         get;
      }

      /// <summary>
      /// The index is a plain signed 32-bit int and nothing here checks it against ActionCount.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(103)]
      TSculiActionRec Action([In] int ActionIndex);

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(104)]
      void UpdateActions();

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(105)]
      void ExecuteAction([In] int ActionIndex);
   }
}
