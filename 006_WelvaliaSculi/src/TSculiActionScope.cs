/*
 * Action scopes with distinct power-of-two values, so they can be OR-ed without overlap, for
 * example asSinglePlugin | asMenu = 9.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[Guid("4AD87583-D62C-411B-B863-498E871985DF"), TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiActionScope")]
	public enum TSculiActionScope
	{
		asSinglePlugin = 1,
		asPluginsContext = 2,
		asApplicationContext = 4,
		asMenu = 8
	}
}
