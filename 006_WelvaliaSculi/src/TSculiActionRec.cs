/*
 * COM record describing one action: its strings, scope, enabled and visible flags, and shortcut.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	/// <summary>
	/// Sequential layout with 4-byte packing must match the native record, so field order and types
	/// cannot change.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4), Guid("3037BA85-0905-49DA-9146-062D853C2F66"), TypeIdentifier("b53c2245-9fef-43b5-9c86-e9b27c618c53", "Welvalia.Sculi.TSculiActionRec")]
	public struct TSculiActionRec
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string Name;

		[MarshalAs(UnmanagedType.BStr)]
		public string Caption;

		[MarshalAs(UnmanagedType.BStr)]
		public string Hint;

		[MarshalAs(UnmanagedType.BStr)]
		public string Icon;

		[MarshalAs(UnmanagedType.BStr)]
		public string HelpFile;

		[MarshalAs(UnmanagedType.BStr)]
		public string ActionHelpTopicID;

		public TSculiActionScope Scope;

		/// <summary>
		/// These are two-byte integers rather than bool, which keeps the native field width.
		/// </summary>
		public short Enabled;

		public short Visible;

		[MarshalAs(UnmanagedType.BStr)]
		public string Shortcut;
	}
}
