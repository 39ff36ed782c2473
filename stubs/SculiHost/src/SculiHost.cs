// Stand-in for the Sculi host program: the ISculi members that the plug-ins call.
using System;
using System.Collections.Generic;
using Welvalia.Sculi;

namespace SculiHost
{
    public class SculiHost : ISculi
    {
        private readonly List<ISculiPluginFactory> _factories = new List<ISculiPluginFactory>();
        private readonly Dictionary<string, ISculiPlugin> _plugins = new Dictionary<string, ISculiPlugin>();
        private readonly List<ISculiPluginsContext> _contexts = new List<ISculiPluginsContext>();
        private readonly HostTracer _tracer = new HostTracer();

        public SculiHost()
        {
            CreateContext("Default", string.Empty);
        }

        public IEnumerable<ISculiPluginFactory> Factories
        {
            get { return _factories.ToArray(); }
        }

        public ISculiTracer Tracer
        {
            get { return _tracer; }
        }

        public ISculiPluginsContext Context(int Index)
        {
            return _contexts[Index];
        }

        public int ActiveContextIndex { get; set; }

        public ISculiPluginsContext CreateContext(string FactoryName, string HelpTopic)
        {
            _contexts.Add(new HostContext(this, FactoryName));
            return _contexts[_contexts.Count - 1];
        }

        /// <summary>
        /// Creates the plug-in of a registered factory and adds it to the active context.
        /// </summary>
        public ISculiPlugin CreatePlugin(string FactoryIdentifier)
        {
            ISculiPluginFactory factory = _factories.Find(f => f.Identifier == FactoryIdentifier);
            if (factory == null)
            {
                throw new ArgumentException("No plug-in factory registered as " + FactoryIdentifier);
            }
            ISculiPlugin plugin = factory.CreatePlugin(this);
            if (!_plugins.ContainsKey(FactoryIdentifier))
            {
                _plugins[FactoryIdentifier] = plugin;
                plugin.PluginsContext = Context(ActiveContextIndex);
                plugin.PluginsContext.AddPlugin(plugin);
            }
            return plugin;
        }

        public void RegisterPluginFactory(ISculiPluginFactory PluginFactory)
        {
            _factories.Add(PluginFactory);
        }

        public ISculiPlugin GetPluginFromFactory(string FactoryIdentifier)
        {
            ISculiPlugin plugin;
            return _plugins.TryGetValue(FactoryIdentifier, out plugin) ? plugin : null;
        }
    }
}
