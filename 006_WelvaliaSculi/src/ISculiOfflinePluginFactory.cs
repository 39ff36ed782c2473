/*
 * COM contract for a factory that lists supported file extensions, describes one extension, and
 * creates a plugin bound to an ISculi instance. Strings cross the boundary as BSTRs.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("A8630A34-25AF-413D-8431-2C391E5136A1")]
	public interface ISculiOfflinePluginFactory
	{
		[DispId(100)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFileExtensions();

		[DispId(101)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFileDescription([In, MarshalAs(UnmanagedType.BStr)] string Extension);

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(150)]
		ISculiPlugin CreateOfflinePlugin([In, MarshalAs(UnmanagedType.Interface)] ISculi Sculi);
	}
}
