/*
 * Adds offline-file support to factories. SculiOfflineFactoryBase maps each single file extension
 * to a description and builds offline plugins that copy the owning factory's identity and version
 * data. SculiOfflineContextFactoryBase creates one such helper in its constructor and forwards its
 * ISculiOfflinePluginFactory members to it. The extensionDescription struct carries one
 * semicolon-separated extension list with its shared description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Welvalia.Sculi.Framework
{
    [ComVisible(true)]
    public abstract class SculiOfflineContextFactoryBase<F, P, CV, CVM> : SculiContextFactoryBase<F, P, CV, CVM>, ISculiOfflinePluginFactory
        where F : ISculiPluginFactory, new()
        where P : SculiPluginBase, new()
		where CV : System.Windows.Window, new()
		where CVM : System.ComponentModel.INotifyPropertyChanged, IConnectionWindow, new()
	{
        protected SculiOfflineFactoryBase<P> _offlineFactoryBase;

        public SculiOfflineContextFactoryBase(extensionDescription[] extensionDescriptions)
        {
            // The helper receives this factory, so the plugins it creates read name, icon and
            // version from the subclass's values.
            this._offlineFactoryBase = new SculiOfflineFactoryBase<P>(this, extensionDescriptions);
        }

        /// <summary>
        /// CreateActions and UpdateActions stay abstract here, leaving both to the concrete
        /// factory.
        /// </summary>
        protected override abstract void CreateActions();

        #region ISculiOfflinePluginFactory members
        public void Add(string extensionList, string description)
        {
            this._offlineFactoryBase.Add(extensionList, description);
        }
        public ISculiPlugin CreateOfflinePlugin(ISculi Sculi)
        {
            return this._offlineFactoryBase.CreateOfflinePlugin(Sculi);
        }
        public string GetFileDescription(string Extension)
        {
            return this._offlineFactoryBase.GetFileDescription(Extension);
        }
        public string GetFileExtensions()
        {
            return this._offlineFactoryBase.GetFileExtensions();
        }
        #endregion

        public override abstract void UpdateActions();
    }

	public struct extensionDescription
	{
		/// <summary>
		/// Semicolon-separated, for example "csv;txt", each part becoming its own key.
		/// </summary>
		public string extensionList;
		public string description;
		public extensionDescription(string _extensionList, string _description)
		{
			extensionList = _extensionList;
			description = _description;
		}
	}

    public class SculiOfflineFactoryBase<P> where P : SculiPluginBase, new()
    {
        /// <summary>
        /// Dictionnaire relatif aux extensions et description attachée aux fichiers offline de ce contexte.
        /// </summary>
        protected Dictionary<string, string> _extensions;

		protected ISculiPluginFactory _factory;

		public SculiOfflineFactoryBase(ISculiPluginFactory factory, extensionDescription[] extensionDescriptions)
		{
			this._factory = factory;
			this._extensions = new Dictionary<string, string>();
			foreach (extensionDescription extensionDescription in extensionDescriptions)
			{
				// Each entry is split the same way as a later Add call.
				this.Add(extensionDescription.extensionList, extensionDescription.description);
			}
		}

        #region ISculiOfflinePluginFactory members
        public void Add(string extensionList, string description)
        {
            string[] listOfEach = extensionList.Split(new char[] { ';' });
            foreach (string oneExtension in listOfEach)
            {
                // Dictionary.Add throws on a repeated extension, so the same extension appearing
                // twice, in one list or across lists, fails construction or Add.
                this._extensions.Add(oneExtension, description);
            }
        }
        public ISculiPlugin CreateOfflinePlugin(ISculi Sculi)
        {
            SculiPluginBase plugin = new P();
            // Marks the plugin offline and copies identity from the factory; the factory must also
            // implement ISculiVersionable or the cast below throws.
            plugin.Offline = true;
			plugin.PluginFactory = this._factory;
            plugin.Sculi = Sculi;
            plugin.Name = this._factory.Name;
            plugin.Description = this._factory.Description;
            plugin.Icon = this._factory.Icon;
			ISculiVersionable factoryVersionable = (ISculiVersionable)this._factory;
            plugin.Version = factoryVersionable.Version;
            plugin.Copyright = factoryVersionable.Copyright;
            plugin.ReleaseDate = factoryVersionable.ReleaseDate;
            return plugin;
        }
        public string GetFileDescription(string Extension)
        {
            // An unknown extension gives an empty description rather than throwing.
            if (this._extensions.ContainsKey(Extension))
                return this._extensions[Extension];
            else
                return "";
        }
        public string GetFileExtensions()
        {
            string[] keys = new string[this._extensions.Keys.Count];
            this._extensions.Keys.CopyTo(keys, 0);
            // Rejoins the keys in the dictionary's enumeration order, so "csv" and "txt" become
            // "csv;txt".
            return string.Join(";", keys);
        }
        #endregion
    }
}
