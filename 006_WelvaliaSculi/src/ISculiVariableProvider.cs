/*
 * COM contract whose one method, CollectAllVariables, takes no arguments and returns nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, Guid("67780022-DD78-4B77-9D1D-1683C000DA5E")]
	public interface ISculiVariableProvider
	{
		[DispId(110)]
		void CollectAllVariables();
	}
}
