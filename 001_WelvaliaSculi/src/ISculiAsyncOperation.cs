/*
 * Dual COM interface for one asynchronous operation. It exposes a description, indexed VARIANT
 * parameters, a VARIANT result, a state, an error code with its text, a progress number and text,
 * and elapsed time, plus calls to start, abort and wait with a timeout. The DispIds fall in
 * ranges: 101 to 104 for data, 201 to 205 for state and progress, 301 for timing and 901 upward
 * for control. These numbers matter only to late-bound IDispatch callers.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   [Guid("37AE7400-8BCC-40C8-8D84-007776B470EA")]
   [ComImport]
   public interface ISculiAsyncOperation
   {
      [DispId(101)]
      string Description
      {
         [DispId(101)]
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(102)]
      int ParameterCount
      {
         [DispId(102)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      /// <summary>
      /// IndexerName lets C# write operation[i] while the member keeps the name Parameter for COM
      /// and other languages; ParameterCount gives the count to index over.
      /// </summary>
      [IndexerName("Parameter")]
      [DispId(103)]
      object this[[In] int Index]
      {
         [DispId(103)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [return: MarshalAs(UnmanagedType.Struct)]
         get;
      }

      [DispId(104)]
      object Result
      {
         [return: MarshalAs(UnmanagedType.Struct)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(104)]
         get;
      }

      [DispId(201)]
      TSculiAsyncOperationState State
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(201)]
         get;
      }

      /// <summary>
      /// Unsigned 32-bit, so comparing it with a signed int constant needs a cast.
      /// </summary>
      [DispId(202)]
      uint ErrorCode
      {
         [DispId(202)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(203)]
      string ErrorCodeDescription
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [DispId(203)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(204)]
      int Progress
      {
         [DispId(204)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(205)]
      string ProgressText
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [DispId(205)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(301)]
      uint ElapsedTime
      {
         [DispId(301)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
      }

      [DispId(901)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      void Start();

      [DispId(902)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      void Abort();

      /// <summary>
      /// Read-only; Abort is the only member here that issues an abort request.
      /// </summary>
      [DispId(903)]
      bool AbortRequested
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(903)]
         get;
      }

      /// <summary>
      /// Takes an unsigned millisecond timeout and returns a bool marshalled from VARIANT_BOOL.
      /// </summary>
      [DispId(1001)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      bool WaitFor([In] uint MSecsTimeout);
   }
}
