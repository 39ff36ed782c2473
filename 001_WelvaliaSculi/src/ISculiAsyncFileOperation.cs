/*
 * Dual COM interface for watching and cancelling a file operation. It reports a status value,
 * total and current sizes as unsigned 64-bit counts and elapsed time as an unsigned 32-bit count,
 * and it offers Abort.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   [Guid("84616393-6140-4868-BD1C-B408B2122994")]
   [ComImport]
   public interface ISculiAsyncFileOperation
   {
      [DispId(101)]
      TSculiAsyncFileOperationStatus Status
      {
         [DispId(101)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      /// <summary>
      /// Unsigned 64-bit, so sizes past 4 GB fit. A fraction such as 512 of 2048, giving 0.25, is
      /// only defined when TotalSize is not zero.
      /// </summary>
      [DispId(110)]
      ulong TotalSize
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(110)]
         get;
      }

      [DispId(111)]
      ulong CurrentSize
      {
         [DispId(111)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(120)]
      uint ElapsedTime
      {
         [DispId(120)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(201)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      void Abort();
   }
}
