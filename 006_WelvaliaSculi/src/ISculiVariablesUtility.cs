/*
 * COM contract holding a readable and writable ISculiVariableProvider, with both accessors under
 * dispatch id 300.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, Guid("7F8842D7-B566-48E0-8D54-E813BC13F37B")]
	public interface ISculiVariablesUtility
	{
		ISculiVariableProvider VariableProvider
		{
			[DispId(300)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(300)]
			[param: MarshalAs(UnmanagedType.Interface), In]
			set;
		}
	}
}
