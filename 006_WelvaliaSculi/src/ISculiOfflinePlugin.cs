/*
 * Extends ISculiOfflinePlugin1 with a NeedContext flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, Guid("5354582C-FC0A-4B53-AFFA-EE8F0273B378")]
	public interface ISculiOfflinePlugin : ISculiOfflinePlugin1
	{
		/// <summary>
		/// The base members are declared again first because COM interop interfaces do not inherit
		/// their base's vtable slots.
		/// </summary>
		[DispId(100)]
		new bool Save([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);

		[DispId(101)]
		new bool Load([In, MarshalAs(UnmanagedType.IUnknown)] object Stream);

		bool NeedContext
		{
			[DispId(110)]
			get;
		}
	}
}
