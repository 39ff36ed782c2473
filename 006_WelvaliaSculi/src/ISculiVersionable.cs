using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	/// <summary>
	/// ReleaseDate is a VARIANT, so callers must check its actual type before use.
	/// </summary>
	[ComImport, Guid("7E295428-407B-4334-A329-98046D4195E2")]
	public interface ISculiVersionable
	{
		string Copyright
		{
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		object ReleaseDate
		{
			[DispId(103)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		string Version
		{
			[DispId(104)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
