/*
 * Plugin categories are numbered 0 (pcNone) to 5 (pcOther), and adding a member mid-list renumbers
 * those after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiPluginCategory"), Guid("13F1A2E4-DFC4-425F-9FAF-05DBA403A54D")]
	public enum TSculiPluginCategory
	{
		pcNone,
		pcContext,
		pcVisual,
		pcProtocol,
		pcCommunication,
		pcOther
	}
}
