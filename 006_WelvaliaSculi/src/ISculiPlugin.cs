/*
 * COM contract for a plugin that reports descriptive and help strings and exposes its factory and
 * connection state. It can be attached to a plugins context through a settable property.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	/// <summary>
	/// Member order sets the COM vtable slots, so reordering members changes which native method
	/// each call reaches.
	/// </summary>
	[ComImport, Guid("5210957D-969F-44D1-9768-95C4D5B40522")]
	public interface ISculiPlugin
	{
		string Name
		{
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		string Description
		{
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		string Icon
		{
			[DispId(103)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		ISculiPluginsContext PluginsContext
		{
			[DispId(121)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(121)]
			[param: MarshalAs(UnmanagedType.Interface), In]
			set;
		}

		ISculiPluginFactory PluginFactory
		{
			[DispId(131)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		string HelpFile
		{
			[DispId(141)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(142)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetPluginHelpTopicID([In] int ScreenX, [In] int ScreenY);

		[DispId(143)]
		void AfterRefreshActions();

		TSculiConnectionState ConnectionState
		{
			[DispId(144)]
			get;
		}
	}
}
