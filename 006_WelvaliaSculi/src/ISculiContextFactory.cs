/*
 * COM contract for a factory that stores a configuration and a custom identifier, supplies a
 * default configuration, and creates a plugins context bound to an ISculi instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("07FAF0D4-FC1A-4108-B01E-685D453646E8")]
	public interface ISculiContextFactory
	{
		string Configuration
		{
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(101)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string CustomIdentifier
		{
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(102)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		/// <summary>
		/// The configuration string is passed by ref, so the callee may replace the caller's value.
		/// </summary>
		[DispId(104)]
		bool Configure([In] int hParentWnd, [MarshalAs(UnmanagedType.BStr), In] ref string aIOConfiguration);

		[DispId(106)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ISculiPluginsContext CreateContext([In, MarshalAs(UnmanagedType.Interface)] ISculi Sculi, [In] bool AutomationMode);

		[DispId(107)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDefaultConfiguration();
	}
}
