/*
 * Dual COM interface that reports how many single aliases exist and returns one as an
 * ISculiAliasSingle, looked up by its identifier string.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [ComImport]
   [Guid("0008CB2D-2E06-45A5-9308-253DB16B84E8")]
   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   public interface ISculiAliasSingleProvider
   {
      [DispId(101)]
      int AliasSingleCount
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(101)]
         get;
      }

      /// <summary>
      /// The identifier goes over as a BSTR, and the result comes back as an interface pointer
      /// wrapped in a runtime callable wrapper.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [return: MarshalAs(UnmanagedType.Interface)]
      [DispId(102)]
      ISculiAliasSingle GetAliasSingle([In] [MarshalAs(UnmanagedType.BStr)] string Identifier);
   }
}
