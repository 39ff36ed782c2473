/*
 * COM contract for a page with a read-only index and a caption that can be read and changed.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("58EAE30C-C6E6-4A13-9ADF-02AEEC4C61C2")]
	public interface ISculiVisualPluginPage
	{
		int PageIndex
		{
			[DispId(103)]
			get;
		}

		string Caption
		{
			[DispId(104)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(104)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}
	}
}
