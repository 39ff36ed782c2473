/*
 * Base for factories that open a plugin context. Configure edits the connection string in a modal
 * window and view model. CreateContext gets a context from the host, lets the subclass register
 * plugins and hands over the stored configuration.
 */
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	/// <summary>
	/// F est la classe de la factory et P celle du plugin associé.
	/// </summary>
	[ComVisible(true)]
	public abstract class SculiContextFactoryBase<F, P, CV, CVM> : SculiPluginFactoryBase<F, P>, ISculiContextFactory
		where F : ISculiPluginFactory, new()
		where P : SculiPluginBase, new()
		where CV : System.Windows.Window, new()
		where CVM : System.ComponentModel.INotifyPropertyChanged, IConnectionWindow, new()
	{
		public abstract void RegisterPlugins(ISculiPluginsContext context);

		#region ISculiContextFactory Members

		public string Configuration
		{
			get;
			set;
		}

		public string CustomIdentifier
		{
			get;
			set;
		}

		public bool Configure(int hParentWnd, ref string aIoConfiguration)
		{
			CVM viewModel = new CVM();
			viewModel.ConnectionString = this.Configuration;
			try
			{
				CV window = new CV();
				window.DataContext = viewModel;
				// ShowDialog returns a nullable bool, so only an explicit true commits the edited
				// string. Any exception counts as cancel.
				if (window.ShowDialog() == true)
				{
					this.Configuration = viewModel.ConnectionString;
					return true;
				}
				else
					return false;
			}
			catch
			{
				return false;
			}
		}

		public string GetDefaultConfiguration()
		{
			return "";
		}

		public ISculiPluginsContext CreateContext(ISculi Sculi, bool AutomationMode)
		{
			ISculiPluginsContext context = Sculi.CreateContext(this.Name, string.Empty);
			context.CustomIdentifier = this.CustomIdentifier;
			this.RegisterPlugins(context);
			context.ConnectionInfo = this.Configuration;
			// Cleared after use so the next context starts without it unless it is set again.
			this.CustomIdentifier = "";
			return context;
		}
		#endregion
	}
}
