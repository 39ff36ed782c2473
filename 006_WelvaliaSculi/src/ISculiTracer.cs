/*
 * COM contract for sending a trace message tagged with the source plugin and a TSculiTraceSeverity
 * level.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("76B5B0BC-84AE-4600-A048-89BB8214A86F")]
	public interface ISculiTracer
	{
		[DispId(101)]
		void Trace([In, MarshalAs(UnmanagedType.Interface)] ISculiPlugin Plugin, [In] TSculiTraceSeverity Severity, [In, MarshalAs(UnmanagedType.BStr)] string Message);
	}
}
