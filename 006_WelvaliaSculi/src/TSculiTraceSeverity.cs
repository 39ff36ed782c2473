/*
 * Trace severities are numbered 0 (etsVerbose) to 9 (etsLeaving) and passed to ISculiTracer.Trace.
 * Inserting a member renumbers those after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[Guid("F609EBFB-8A85-43AE-80F2-403533FD4024"), TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiTraceSeverity")]
	public enum TSculiTraceSeverity
	{
		etsVerbose,
		etsDebug,
		etsInfo,
		etsWarning,
		etsError,
		etsFatal,
		etsEvent,
		etsMessage,
		etsEntering,
		etsLeaving
	}
}
