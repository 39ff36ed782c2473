/*
 * COM contract that saves to and loads from a stream object passed as IUnknown, with each call
 * returning a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, Guid("CED45B11-D2EE-4891-89EC-D4CB57CFC229")]
	public interface ISculiOfflinePlugin1
	{
		[DispId(100)]
		bool Save([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);

		[DispId(101)]
		bool Load([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);
	}
}
