/*
 * COM contract with one readable and writable input, passed as an IUnknown pointer to any COM
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, Guid("834FD3C3-9FEB-4FF2-BB4A-243241E7B3AE")]
	public interface ISculiSingleInput
	{
		object Input
		{
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.IUnknown)]
			get;
			[DispId(101)]
			[param: In, MarshalAs(UnmanagedType.IUnknown)]
			set;
		}
	}
}
