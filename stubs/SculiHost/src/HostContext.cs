// Stand-in for a plug-in context of the Sculi host: a named list of plug-ins. The stand-in has no
// windows, pages, status bar, security permissions, variable groups or unit translator.
using System;
using System.Collections.Generic;
using Welvalia.Sculi;

namespace SculiHost
{
    public class HostContext : ISculiPluginsContext
    {
        private readonly List<ISculiPlugin> _plugins = new List<ISculiPlugin>();

        public HostContext(ISculi sculi, string name)
        {
            Sculi = sculi;
            Name = name;
        }

        public ISculi Sculi { get; private set; }
        public string Name { get; set; }
        public string CustomIdentifier { get; set; }
        public string ConnectionInfo { get; set; }
        public ISculiPluginConnection Connection { get; set; }
        public string LiUID { get { return string.Empty; } }
        public int WindowHandle { get { return 0; } }
        public ISculiSecurityPermissions Permissions { get { return null; } }
        public ISculiVariableGroupManager GroupManager { get { return null; } }
        public ISculiPhysicalUnitTranslator UnitTranslator { get { return null; } }
        public ISculiStatusBar StatusBar { get { return null; } }

        public ISculiPlugin Plugin(int Index) { return _plugins[Index]; }
        public int PluginCount { get { return _plugins.Count; } }
        public void DeletePlugin(int Index) { _plugins.RemoveAt(Index); }
        public void ExtractPlugin(int Index) { _plugins.RemoveAt(Index); }
        public void AddPlugin(ISculiPlugin Value) { _plugins.Add(Value); }
        public int IndexOfPlugin(ISculiPlugin Plugin) { return _plugins.IndexOf(Plugin); }

        public int FindPluginByName(int FromIndex, string PluginName)
        {
            return FindPlugin(FromIndex, p => p.Name == PluginName);
        }

        public int FindPluginByFactory(int FromIndex, ISculiPluginFactory PluginFactory)
        {
            return FindPlugin(FromIndex, p => p.PluginFactory == PluginFactory);
        }

        public int FindPluginByIdentifier(int FromIndex, string Identifier)
        {
            return FindPlugin(FromIndex, p => p.PluginFactory != null && p.PluginFactory.Identifier == Identifier);
        }

        private int FindPlugin(int fromIndex, Predicate<ISculiPlugin> match)
        {
            return fromIndex < _plugins.Count ? _plugins.FindIndex(fromIndex, match) : -1;
        }

        public ISculiPlugin SharedPlugin { get; set; }
        public bool SharedPluginVisible { get; set; }
        public int SharedPluginWidth { get; set; }
        public TSculiSharedPluginVisualStyle SharedPluginVisualStyle { get; set; }

        public ISculiVisualPluginPage AddVisualPlugin(ISculiPlugin Plugin) { throw NoPages(); }
        public ISculiVisualPluginPage Page(int Index) { throw NoPages(); }
        public int PageCount { get { return 0; } }
        public int ActivePageIndex { get; set; }
        public void DeletePage(int Index) { throw NoPages(); }
        public int FindPluginPage(ISculiPlugin Plugin) { return -1; }
        public int GetActionsPanel() { return 0; }

        private static Exception NoPages()
        {
            return new NotSupportedException("The Sculi host stand-in shows no visual plug-in pages.");
        }

        public void CloseAll() { _plugins.Clear(); }
        public void UpdateActionsState() { }
        public void RefreshPluginActions() { }
        public void RefreshContextActions() { }
        public void RefreshWindowTitle() { }
        public void DispatchEvent(TSculiPluginEvent Event, ref object Prm1, ref object Prm2) { }
    }
}
