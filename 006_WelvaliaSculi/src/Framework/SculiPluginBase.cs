/*
 * Common base for plugins. The constructor fills identity and version from the factory, or from
 * fixed defaults when it is null, then lets subclasses override them and attaches the shared host.
 * The two page helpers open a visual plugin in the current plugins context, reuse an existing page
 * for the same factory identifier and make that page active.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public abstract class SculiPluginBase : SculiActionProviderBase, ISculiPlugin
	{
		/// <summary>
		/// Ce constructeur est appelé par >toutes< les classes filles pour leur permettre de s'initialiser avec des valeurs par défaut.
		/// Il appelle, lui-même, les méthodes 'SetValuesForX' définies par les classes filles pour qu'elles puissent définir elles-mêmes les valeurs
		/// des variables.
		/// </summary>
		public SculiPluginBase(ISculiPluginFactory aPluginFactory)
		{
			// Defaults run before the subclass hooks, so anything a subclass leaves unset keeps
			// the factory's value. The hooks run before the subclass constructor body, so they can
			// only rely on field initialisers and this base.
			this.PluginFactory = aPluginFactory;

			// Mise en place de valeurs par défaut.
			this.SetDefaultValueForISculiPlugin(aPluginFactory);
			this.SetDefaultValueForISculiVersionable(aPluginFactory);
			// Définition des valeurs par les classes filles
			this.SetValuesForISculiPlugin();
			this.SetValuesForISculiVersionable();
			// Initialisation des valeurs liées à la class elle-même
			this.Sculi = BootBase.Sculi;
		}

		#region Values definition
		protected abstract void SetValuesForISculiPlugin();
		private void SetDefaultValueForISculiPlugin(ISculiPluginFactory factory)
		{
			HelpFile = string.Empty;
			if (factory != null)
			{
				this.Name = factory.Name;
				this.Description = factory.Description;
				this.Icon = factory.Icon;
			}
			else
			{
				this.Name = "pluginName";
				this.Description = "pluginDescription";
				this.Icon = "DEVICE";
			}
		}
		protected abstract void SetValuesForISculiVersionable();
		private void SetDefaultValueForISculiVersionable(ISculiPluginFactory factory)
		{
			if (factory != null)
			{
				// The factory must also implement ISculiVersionable, otherwise this cast throws.
				ISculiVersionable factoryVersionable = (ISculiVersionable)factory;
				this.Version = factoryVersionable.Version;
				this.ReleaseDate = factoryVersionable.ReleaseDate;
				this.Copyright = factoryVersionable.Copyright;
			}
			else
			{
				this.Version = "1.10";
				this.ReleaseDate = DateTime.Now;
				this.Copyright = "© 2006-2014 Welvalia. All rights reserved.";
			}
		}
		#endregion

		#region ISculiPlugin Members

		public Boolean Offline
		{
			get;
			set;
		}

		public ISculi Sculi
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public string HelpFile
		{
			get;
			set;
		}

		public TSculiConnectionState ConnectionState
		{
			// Always reports unknown; no connection state is tracked here.
			get { return TSculiConnectionState.scsUnknown; }
		}

		public string Icon
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public ISculiPluginFactory PluginFactory
		{
			get;
			set;
		}

		public ISculiPluginsContext PluginsContext
		{
			get;
			set;
		}

		/// <summary>
		/// Retourne un identifiant pour le système d'aide.
		/// </summary>
		public string GetPluginHelpTopicID(int ScreenX, int ScreenY)
		{
			return "";
		}

		public void AfterRefreshActions()
		{

		}

		#endregion

		#region Specific Methods
		public void CreateVisualPlugin<P>() where P : ISculiPlugin, new()
		{
			// P's parameterless constructor must set PluginFactory, since its Identifier is looked
			// up next.
			ISculiPlugin newPlugin = new P();
			ISculiPluginsContext context = this.PluginsContext;

			newPlugin.PluginsContext = context;

			//Creates the visual plugin
			ISculiVisualPluginPage visualPluginPage = null;
			// Searches the context from index 0 for a plugin made by the same factory; a negative
			// index means none.
			int newPluginContextIndex = context.FindPluginByIdentifier(0, newPlugin.PluginFactory.Identifier);
			if (newPluginContextIndex >= 0)
			{
				int visualPluginPageIndex = context.FindPluginPage(context.Plugin(newPluginContextIndex));
				visualPluginPage = context.Page(visualPluginPageIndex);
			}

			// With no page found, the new plugin is added as a fresh page and captioned with its
			// name.
			if (visualPluginPage == null)
			{
				visualPluginPage = context.AddVisualPlugin(newPlugin);
				visualPluginPage.Caption = newPlugin.Name;
			}
			context.ActivePageIndex = visualPluginPage.PageIndex;
		}
		#endregion
		#region Methods

		public void CreateVisualPluginFromFactory(string pluginFactoryIdentifier, object Input, object Provider, Dictionary<object, object> Settings, BeforePluginCreationCallBack CallBack)
		{
			ISculiPluginsContext context = this.PluginsContext;
			ISculiVisualPluginPage visualPluginPage = null;
			int index = context.FindPluginByIdentifier(0, pluginFactoryIdentifier);
			if (index >= 0)
			{
				int visualPluginPageIndex = context.FindPluginPage(context.Plugin(index));
				visualPluginPage = context.Page(visualPluginPageIndex);
			}

			if (visualPluginPage == null)
			{
				// The callback runs only when a new plugin will be created, before the host builds
				// it.
				if (CallBack != null)
					CallBack();
				ISculiPlugin newPlugin = BootBase.Sculi.CreatePlugin(pluginFactoryIdentifier);
				newPlugin.PluginsContext = context;
				// Input and Provider must implement the interfaces they are cast to, or these
				// casts throw.
				if (Input != null)
				{
					ISculiSingleInput newSingleInputPlugin = (ISculiSingleInput)newPlugin;
					newSingleInputPlugin.Input = Input;
				}
				if (Provider != null)
				{
					ISculiVariableProvider provider = (ISculiVariableProvider)Provider;
					// The provider is set on both the variables utility and the group manager
					// before it collects all variables.
					context.GroupManager.VariablesUtility.VariableProvider = provider;
					context.GroupManager.VariableProvider = provider;
					provider.CollectAllVariables();
				}
				if (Settings != null)
				{
					// Plugins that are not ISculiConfigurable skip the settings silently;
					// otherwise each key-value pair is passed on unchanged.
					ISculiConfigurable configurableInterface = newPlugin as ISculiConfigurable;
					if (configurableInterface != null)
					{
						foreach (object key in Settings.Keys)
						{
							configurableInterface.SetSettingValue(key, Settings[key]);
						}
					}
				}
				visualPluginPage = context.AddVisualPlugin(newPlugin);
			}
			// Whether found or new, the page becomes the active one.
			context.ActivePageIndex = visualPluginPage.PageIndex;
		}
		#endregion
	}
}
