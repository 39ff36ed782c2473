/*
 * COM contract for a plugin factory. It describes itself with strings, an identifier and a
 * category, creates plugins bound to an ISculi instance, and receives a context through
 * AfterContextCreated.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("A81079B7-CD08-45D3-914D-01B0C0148892")]
	public interface ISculiPluginFactory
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

		/// <summary>
		/// Late-bound callers bind by these dispatch ids, so the numbers must stay unchanged even
		/// where they jump.
		/// </summary>
		string Identifier
		{
			[DispId(200)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		TSculiPluginCategory Category
		{
			[DispId(203)]
			get;
		}

		[DispId(210)]
		void AfterContextCreated([MarshalAs(UnmanagedType.Interface), In] ISculiPluginsContext Context);

		[DispId(250)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ISculiPlugin CreatePlugin([In, MarshalAs(UnmanagedType.Interface)] ISculi Sculi);
	}
}
