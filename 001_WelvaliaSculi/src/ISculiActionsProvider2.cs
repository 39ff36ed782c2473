/*
 * Extends the action interface with running an action by name. The inherited members are
 * redeclared with new so the managed vtable lists them first, in the base order and with the base
 * DispIds, which COM interop needs for a derived interface.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   [Guid("19662B23-D415-4AE6-B269-6E076349522C")]
   [ComImport]
   public interface ISculiActionsProvider2 : ISculiActionsProvider
   {
      [DispId(102)]
      new int ActionCount
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(102)]
         get;
      }

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(103)]
      new TSculiActionRec Action([In] int ActionIndex);

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(104)]
      new void UpdateActions();

      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(105)]
      new void ExecuteAction([In] int ActionIndex);

      /// <summary>
      /// Declared last, so it takes the slot after the four inherited ones in the vtable even
      /// though its DispId, 101, is lower; the name goes over as a BSTR.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(101)]
      void ExecuteActionByName([In] [MarshalAs(UnmanagedType.BStr)] string ActionName);
   }
}
