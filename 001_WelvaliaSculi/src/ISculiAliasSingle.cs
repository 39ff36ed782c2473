/*
 * Describes one named value reached through a dual COM interface. It offers text properties for
 * identifiers, name, description, target, format and unit, flags for validity and writeability,
 * and an age. The value and its range bounds are VARIANT-typed, and an Update call takes a maximum
 * age in milliseconds. Value is the only property with a setter, so every other member is
 * read-only.
 */
namespace Welvalia.Sculi
{
   using System;
   using System.Runtime.InteropServices;
   using System.Runtime.CompilerServices;

   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   [Guid("79806A06-D606-4D69-A8F1-C820346FCE30")]
   [ComImport]
   public interface ISculiAliasSingle
   {
      /// <summary>
      /// Each string getter returns a BSTR, which the interop marshaller turns into a System.String
      /// and frees, so callers get ordinary managed strings.
      /// </summary>
      [DispId(101)]
      string Identifier
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(101)]
         get;
      }

      [DispId(102)]
      string Name
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(102)]
         get;
      }

      [DispId(103)]
      string Description
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(103)]
         get;
      }

      [DispId(104)]
      string TargetAddress
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(104)]
         get;
      }

      [DispId(105)]
      string TargetIdentifier
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(105)]
         get;
      }

      /// <summary>
      /// A bool in a COM interop interface marshals as VARIANT_BOOL by default, so the flag arrives
      /// as true or false without extra attributes.
      /// </summary>
      [DispId(106)]
      bool Valid
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(106)]
         get;
      }

      /// <summary>
      /// Both accessors marshal as VARIANT, so a read comes back as a boxed primitive, a string or
      /// a COM object, and any value the VARIANT marshaller can convert may be assigned; whether
      /// the write takes effect is up to the implementing object.
      /// </summary>
      [DispId(107)]
      object Value
      {
         [DispId(107)]
         [return: MarshalAs(UnmanagedType.Struct)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         get;
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(107)]
         [param: In]
         [param: MarshalAs(UnmanagedType.Struct)]
         set;
      }

      /// <summary>
      /// Also VARIANT-typed, so the managed type of a bound depends on the VARIANT the object
      /// returns and may need conversion before it is compared.
      /// </summary>
      [DispId(108)]
      object RangeMin
      {
         [return: MarshalAs(UnmanagedType.Struct)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(108)]
         get;
      }

      [DispId(109)]
      object RangeMax
      {
         [return: MarshalAs(UnmanagedType.Struct)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(109)]
         get;
      }

      [DispId(110)]
      string DefaultFormat
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(110)]
         get;
      }

      [DispId(111)]
      string PhysicalUnit
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(111)]
         get;
      }

      [DispId(112)]
      bool Writeable
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(112)]
         get;
      }

      /// <summary>
      /// Signed 32-bit, unlike the unsigned age limit that Update takes.
      /// </summary>
      [DispId(113)]
      int ValueAge
      {
         [MethodImpl(MethodImplOptions.InternalCall)]
         [DispId(113)]
         get;
      }

      /// <summary>
      /// The limit is an unsigned 32-bit count of milliseconds, so it cannot be negative and tops
      /// out at uint.MaxValue, about 49.7 days.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(114)]
      void Update([In] uint MaxMSecAge);
   }
}
