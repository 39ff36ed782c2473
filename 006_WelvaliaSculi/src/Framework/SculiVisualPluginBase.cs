/*
 * Hosts a WPF user control inside a native parent window. CreateNativeWindow builds an HwndSource
 * child window with a fresh view model and a view bound to it, and DestroyNativeWindow disposes
 * both. Visible and WindowHandle read from that view and window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public abstract class SculiVisualPluginBase<CV, CVM> : SculiPluginBase, ISculiNativeVisualPlugin
		where CV : UserControl, new()
		where CVM : System.ComponentModel.INotifyPropertyChanged, IDisposable, new()
	{
		#region Variables
		protected HwndSource _wnd;
		#endregion

		public SculiVisualPluginBase(ISculiPluginFactory pluginFactory) : base(pluginFactory)
		{
			this.PluginFactory = pluginFactory;
		}

		public CV PluginView
		{
			get;
			set;
		}

		public CVM PluginViewModel
		{
			get;
			set;
		}

		public abstract void SetViewModelProperties();

		#region ISculiNativeVisualPlugin Members

		public void Activate()
		{

		}

		public bool AllowTabSelecting()
		{
			return true;
		}

		public void CreateNativeWindow(int ParentWindowHandle)
		{
            var hwndSourceParam = new HwndSourceParameters();
            hwndSourceParam.ParentWindow = new IntPtr(ParentWindowHandle);
            hwndSourceParam.SetSize(0, 0);
            _wnd = new HwndSource(hwndSourceParam);
			this.PluginViewModel = new CVM();
			// The context is fetched before SetViewModelProperties so the subclass can read it
			// while filling the view model.
			PluginsContext = Sculi.Context(Sculi.ActiveContextIndex);
			this.SetViewModelProperties();
			this.PluginView = new CV();
			this.PluginView.DataContext = this.PluginViewModel;
			_wnd.RootVisual = this.PluginView;
		}

		public void Deactivate()
		{
		
		}

		public void DestroyNativeWindow()
		{
			if (this.PluginViewModel != null)
			{
				this.PluginViewModel.Dispose();
				// Resetting to default lets a repeated destroy skip a second Dispose of the view
				// model.
				this.PluginViewModel = default(CVM);
			}
			if (_wnd != null)
			{
				_wnd.Dispose();
			}
		}

		public void ProcessMessage(int Message, int WParam, int LParam)
		{
		}

		public bool Visible
		{
			get
			{
				// Visible and WindowHandle need CreateNativeWindow to have run first, since they
				// read the view and window it creates.
				return this.PluginView.Visibility == Visibility.Visible;
			}
			set
			{
				Boolean visible = (this.PluginView.Visibility == Visibility.Visible);
				if (visible != value)
				{
					// False collapses the view instead of hiding it, so it gives up its layout
					// space.
					this.PluginView.Visibility = (!value ? Visibility.Collapsed : Visibility.Visible);
				}
			}
		}

		public int WindowHandle
		{
			get
			{
				return _wnd.Handle.ToInt32();
			}
		}
		#endregion
	}
}
