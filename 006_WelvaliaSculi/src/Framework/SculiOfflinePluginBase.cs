/*
 * Gives a plugin offline load and save through a SculiOfflineBase it owns. That object is built
 * from the plugin's factory, which must implement ISculiOfflinePluginFactory, and its load
 * callback is wired to LoadDelegated.
 */
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public abstract class SculiOfflinePluginBase : SculiPluginBase, ISculiOfflinePlugin, ISculiOfflinePlugin1
	{
        #region ISculiOfflinePlugin Members/Properties
        public SculiOfflineBase OfflineBase
        {
            get;
            set;
        }
        public bool Load(object Stream)
        {
           return this.OfflineBase.Load(Stream);
        }
        public bool Save(object Stream)
        {
            return this.OfflineBase.Save(Stream);
        }
        public abstract bool NeedContext { get; }
        public abstract bool LoadDelegated();
        public string Title
        {
            get
            {
                return OfflineBase.Title;
            }
            set
            {
                // The assigned value is discarded; the title is always taken from GetTitle().
                OfflineBase.Title = GetTitle();
            }
        }
		public abstract string GetTitle();
        #endregion

        public SculiOfflinePluginBase(ISculiPluginFactory pluginFactory)
            : base(pluginFactory)
        {
            OfflineBase = new SculiOfflineBase((ISculiOfflinePluginFactory)pluginFactory);
            // Set here so Load can call the subclass's LoadDelegated once the stream has been
            // buffered.
            OfflineBase.LoadMethodDelegate = LoadDelegated;
        }
	}
}
