/*
 * COM contract that assigns a setting value by identifier, with both arguments marshaled as
 * VARIANTs.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("F652A973-3C01-4C53-9D7E-196CD8E58053")]
	public interface ISculiConfigurable
	{
		[DispId(105)]
		void SetSettingValue([MarshalAs(UnmanagedType.Struct), In] object Id, [MarshalAs(UnmanagedType.Struct), In] object Value);
	}
}
