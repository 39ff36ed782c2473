/*
 * Base for plugin factories. The constructor sets placeholder identity and version values and then
 * lets the subclass replace them. A static Singleton hands out one F per closed generic type, and
 * CreatePlugin builds a P stamped with this factory's version data.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	/// <summary>
	/// F est la classe de la factory et P celle du plugin associé.
	/// </summary>
	[ComVisible(true)]
	public abstract class SculiPluginFactoryBase<F, P> : SculiActionProviderBase, ISculiPluginFactory
		where F : ISculiPluginFactory, new()
		where P : SculiPluginBase, new()
	{
		#region Singleton
		protected static volatile ISculiPluginFactory _singleton;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static ISculiPluginFactory Singleton()
		{
			// Synchronized on a static method locks the type, so concurrent first calls construct
			// F only once per closed generic type.
			if (_singleton == null)
			{
				_singleton = new F();
			}
			return _singleton;
		}
		#endregion

		public SculiPluginFactoryBase()
		{
			this.SetDefaultValuesForISculiPluginFactory();
			this.SetDefaultValuesForISculiVersionable();
			// Subclass hooks run after the defaults and inside this constructor, before the
			// subclass constructor body.
			this.SetValuesForISculiPluginFactoryBase();
			this.SetValuesForISculiVersionable();
		}

		protected override abstract void CreateActions();

		public override abstract void UpdateActions();

		#region Values definition
		public abstract void SetValuesForISculiPluginFactoryBase();
		public void SetDefaultValuesForISculiPluginFactory()
		{
			this.Name = "PluginFactoryName";
			this.Identifier = "PluginFactoryIdentifier";
			this.Description = "PluginFactoryDescription";
			this.Icon = "DEVICE";
			this.Category = TSculiPluginCategory.pcNone;
		}
		public abstract void SetValuesForISculiVersionable();
		public void SetDefaultValuesForISculiVersionable()
		{
			this.Version = "1.10";
			this.ReleaseDate = DateTime.Now;
			this.Copyright = "© 2006-2014 Welvalia. All rights reserved.";
		}
		#endregion

		#region ISculiPluginFactory members
		public string Description
		{
			get;
			set;
		}

		public string Icon
		{
			get;
			set;
		}

		public string Identifier
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public TSculiPluginCategory Category
		{
			get;
			set;
		}


		public void AfterContextCreated(ISculiPluginsContext Context)
		{
		}

		public ISculiPlugin CreatePlugin(ISculi sculi)
		{
			SculiPluginBase plugin = new P();
			plugin.Version = this.Version;
			plugin.Copyright = this.Copyright;
			plugin.ReleaseDate = this.ReleaseDate;
			return plugin;
		}
		#endregion
	}
}
