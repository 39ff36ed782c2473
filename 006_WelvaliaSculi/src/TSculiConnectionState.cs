/*
 * Connection states are numbered 0 (scsUnknown) to 7 (scsOffline). Values cross COM as integers,
 * so inserting a member shifts the later ones.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiConnectionState"), Guid("ABDC908C-2C15-4E37-8B72-382634A88ADB")]
	public enum TSculiConnectionState
	{
		scsUnknown,
		scsIdentityChanged,
		scsOpened,
		scsClosed,
		scsRestored,
		scsBroken,
		scsNotResponding,
		scsOffline
	}
}
