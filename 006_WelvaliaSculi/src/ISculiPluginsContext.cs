/*
 * COM contract for a context that holds plugins and visual pages. It indexes plugins and pages,
 * adds a plugin as a visual page, and tracks the active page. It also finds plugins by identifier
 * or by page, and exposes a variable group manager and a connection info string.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("9B0F793A-A59F-4690-91BF-A47BBA63DBED")]
	public interface ISculiPluginsContext
	{
		string CustomIdentifier
		{
			[DispId(103)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(103)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string ConnectionInfo
		{
			[DispId(104)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(104)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		ISculiVariableGroupManager GroupManager
		{
			[DispId(108)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(110)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ISculiPlugin Plugin([In] int Index);

		/// <summary>
		/// Returns the page object created for the given plugin.
		/// </summary>
		[DispId(115)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ISculiVisualPluginPage AddVisualPlugin([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);

		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(121)]
		ISculiVisualPluginPage Page([In] int Index);

		int ActivePageIndex
		{
			[DispId(123)]
			get;
			[DispId(123)]
			[param: In]
			set;
		}

		/// <summary>
		/// Takes a starting index and an identifier string, and returns an int index.
		/// </summary>
		[DispId(127)]
		int FindPluginByIdentifier([In] int FromIndex, [In, MarshalAs(UnmanagedType.BStr)] string Identifier);

		[DispId(128)]
		int FindPluginPage([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin);
	}
}
