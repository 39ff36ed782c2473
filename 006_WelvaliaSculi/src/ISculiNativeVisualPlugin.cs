/*
 * COM contract for a plugin that owns a native window. The window is created under a parent
 * handle, shown or hidden, activated or deactivated, fed raw window messages, and destroyed.
 * Window handles are passed as 32-bit integers.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi
{
	[ComImport, TypeIdentifier, Guid("86FFFF37-E4CF-4F75-B742-EF0E72341E38")]
	public interface ISculiNativeVisualPlugin
	{
		int WindowHandle
		{
			[DispId(101)]
			get;
		}

		bool Visible
		{
			[DispId(103)]
			get;
			[DispId(103)]
			[param: In]
			set;
		}

		[DispId(121)]
		void CreateNativeWindow([In] int ParentWindowHandle);

		[DispId(122)]
		void DestroyNativeWindow();

		[DispId(123)]
		void Activate();

		[DispId(124)]
		void Deactivate();

		[DispId(130)]
		void ProcessMessage([In] int Message, [In] int WParam, [In] int LParam);

		[DispId(131)]
		bool AllowTabSelecting();
	}
}
