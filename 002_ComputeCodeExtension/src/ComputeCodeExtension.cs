/*
 * Exposes a COM-visible plugin that computes a code for a filter string through the settings
 * interface. Boot hands a new factory to the host, and the host asks that factory for a plugin.
 * The plugin reports no settings, yet reading a setting value passes the id to a fresh code
 * generator and returns its result. The plugin's name, description and icon are read from a
 * factory built on each access, so the factory's constants are their only source.
 */
using Welvalia.ComputeCode;
using Welvalia.Sculi;
using Welvalia.Sculi.Framework;
using System;
using System.Runtime.InteropServices;

namespace ComputeCodeExtension
{
    /// <summary>
    /// COM creates this class through the fixed ProgId and Guid, so changing either changes the
    /// identity under which the class is found.
    /// </summary>
    [ComVisible(true),
        ProgId("Sculi.Extensions.ComputeCodeExtension.Boot"),
        Guid("7DE67444-C43E-44EB-9E7B-D5B34EB1B45F"),
        ClassInterface(ClassInterfaceType.None)]
    public class Boot : BootBase
    {
        public override void RegisterPluginFactory()
        {
            Sculi.RegisterPluginFactory(new ComputeCodePluginFactory());
        }
    }

    /// <summary>
    /// The ComputeCode plugin
    /// </summary>
    [ComVisible(true)]
    public class ComputeCodePlugin : ISculiPlugin, ISculiConfigurable
    {
        public string Description
        {
            get { return PluginFactory.Description; }
        }

        public string Icon
        {
            get { return PluginFactory.Icon; }
        }

        public string Name
        {
            get { return PluginFactory.Name; }
        }

        public int SettingCount
        {
            get { return 0; }
        }

        public ISculiPluginsContext PluginsContext
        {
            get;
            set;
        }

        public ISculiPluginFactory PluginFactory
        {
            // A new stateless factory is returned on every read, so the delegating properties
            // above always see the same constant strings.
            get { return new ComputeCodePluginFactory(); }
        }

        public string HelpFile
        {
            get { return string.Empty; }
        }

        public string GetPluginHelpTopicID(int screenX, int creenY)
        {
            return string.Empty;
        }

        public TSculiConnectionState ConnectionState
        {
            get { return TSculiConnectionState.scsUnknown; }
        }

        public void AfterRefreshActions()
        {
            // Nothing to do
        }

        #region ISculiConfigurable Members
        public string SettingName(int index)
        {
            return string.Empty;
        }

        public int SettingIndex(string name)
        {
            return 0;
        }

        /// <summary>
        /// The id is used as the input to the code computation, not as a setting key. A non-string
        /// id becomes null through the as cast. A new generator is made per call, so no state
        /// carries between reads.
        /// </summary>
        public object GetSettingValue(object id)
        {
            DpfCodeGenerator codeGenerator = new DpfCodeGenerator();
            return codeGenerator.ComputeCodeForDpfFilter(id as string);
        }

        /// <summary>
        /// Forwards to the public method, so calls through the interface and direct calls give the
        /// same result.
        /// </summary>
        object ISculiConfigurable.GetSettingValue(object id)
        {
            return this.GetSettingValue(id);
        }

        public void SetSettingValue(object id, object value)
        {
            // Nothing to do
        }

        #endregion ISculiConfigurable Members
    }

    [ComVisible(true)]
    public class ComputeCodePluginFactory : ISculiPluginFactory, ISculiVersionable
    {
        public TSculiPluginCategory Category
        {
            get { return TSculiPluginCategory.pcNone; }
        }

        public string Description
        {
            get { return "Code computation Plugin"; }
        }

        public string Icon
        {
            get { return "APPLICATIONS"; }
        }

        public string Identifier
        {
            get { return "CodeComputationPlugin"; }
        }

        public string Name
        {
            get { return "CodeComputationPlugin"; }
        }

        public string Copyright
        {
            get { return @"© 2006-2014 Welvalia. All rights reserved."; }
        }

        public object ReleaseDate
        {
            get { return new DateTime(2014, 9, 11); }
        }

        public string Version
        {
            get { return "1.0"; }
        }

        public void AfterContextCreated(ISculiPluginsContext context)
        {
            
        }

        public ISculiPlugin CreatePlugin(ISculi sculi)
        {
            // Reuses a plugin the host already holds under this factory's Identifier. A new plugin
            // is built only when the host returns null, and its PluginsContext is not set here.
            ISculiPlugin result = sculi.GetPluginFromFactory(Identifier);
            if (result != null)
            {
                return result;
            }
            return new ComputeCodePlugin();
        }
    }
}
