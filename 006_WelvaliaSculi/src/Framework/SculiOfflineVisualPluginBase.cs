/*
 * Gives a WPF-hosted visual plugin the same offline load and save as the non-visual offline
 * plugin, through a SculiOfflineBase it owns.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvalia.Sculi.Framework
{
	[ComVisible(true)]
	public abstract class SculiOfflineVisualPluginBase<CV, CVM> : SculiVisualPluginBase<CV, CVM>, ISculiOfflinePlugin, ISculiOfflinePlugin1
		where CV : System.Windows.Controls.UserControl, new()
		where CVM : System.ComponentModel.INotifyPropertyChanged, System.IDisposable, new()
	{
        public SculiOfflineVisualPluginBase(ISculiPluginFactory pluginFactory) : base(pluginFactory)
        {
            // Uses the PluginFactory property set by the base constructors; the factory must
            // implement ISculiOfflinePluginFactory or this cast throws.
            OfflineBase = new SculiOfflineBase((ISculiOfflinePluginFactory)PluginFactory);
            OfflineBase.LoadMethodDelegate = LoadDelegated;
        }

        #region ISculiOfflinePlugin Members
        public SculiOfflineBase OfflineBase
        {
            get;
            set;
        }
        public bool Load(object Stream)
        {
            return this.OfflineBase.Load(Stream);
        }
        /// <summary>
        /// ATTENTION ! Title doit définir la valeur rendue par GetTitle() au donnée à OfflineBase.Title !
        /// </summary>
        public bool Save(object Stream)
        {
            // The title is refreshed from GetTitle() right before each save so the dialog shows
            // the current text.
            this.OfflineBase.Title = this.GetTitle();
            return this.OfflineBase.Save(Stream);
        }
        public abstract bool NeedContext { get; }
        public abstract bool LoadDelegated();
		public abstract string GetTitle();
		#endregion

	}
}
