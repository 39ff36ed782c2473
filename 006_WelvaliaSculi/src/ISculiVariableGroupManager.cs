/*
 * COM contract that holds a settable ISculiVariableProvider and exposes a read-only
 * ISculiVariablesUtility, both marshaled as COM interface pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, Guid("2F8EF0DD-38F7-4352-95F9-59A3D5817EB6")]
	public interface ISculiVariableGroupManager
	{
		ISculiVariableProvider VariableProvider
		{
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(101)]
			[param: In, MarshalAs(UnmanagedType.Interface)]
			set;
		}

		ISculiVariablesUtility VariablesUtility
		{
			[DispId(110)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
