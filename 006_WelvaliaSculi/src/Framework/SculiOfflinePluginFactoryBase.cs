/*
 * Offline plugin factory without a connection dialog. It forwards the extension and offline-plugin
 * members of ISculiOfflinePluginFactory to a SculiOfflineFactoryBase helper built from this
 * factory and the given extension list.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Welvalia.Sculi.Framework
{
    [ComVisible(true)]
    public abstract class SculiOfflinePluginFactoryBase<F, P> : SculiPluginFactoryBase<F, P>, ISculiOfflinePluginFactory
        where F : ISculiPluginFactory, new()
        where P : SculiPluginBase, new()
    {
        protected SculiOfflineFactoryBase<P> _offlineFactoryBase;

        public SculiOfflinePluginFactoryBase(extensionDescription[] extensionDescriptions)
        {
            // Passing this lets offline plugins copy name, icon and version from the subclass's
            // values; duplicate extensions in the list throw here.
            this._offlineFactoryBase = new SculiOfflineFactoryBase<P>(this, extensionDescriptions);
        }

        /// <summary>
        /// Actions stay abstract for the concrete factory.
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

}
