// Example plug-in on the framework bases of Welvalia.Sculi (006 Framework/). Its settings are the
// security options of Framework/Security: the value of a setting is the list of secured entities
// that the option of that name grants.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Welvalia.Sculi;
using Welvalia.Sculi.Framework;
using Welvalia.Sculi.Framework.Security;

namespace SculiPlugin
{
    /// <summary>
    /// With ClassInterface None, COM gets no generated class interface, so clients reach the object
    /// only through the interfaces it implements; the ProgId is the name a COM client uses to
    /// create it.
    /// </summary>
    [ComVisible(true), ProgId("Sculi.Examples.SculiPlugin.Boot"), ClassInterface(ClassInterfaceType.None)]
    public class Boot : BootBase
    {
        public override void RegisterPluginFactory()
        {
            // Both factories are registered through their Singleton instances, so the host
            // receives the offline factory as well as this one.
            Sculi.RegisterPluginFactory(ExamplePluginFactory.Singleton());
            Sculi.RegisterPluginFactory(ExampleOfflinePluginFactory.Singleton());
        }
    }

    [ComVisible(true)]
    public class ExamplePluginFactory : SculiPluginFactoryBase<ExamplePluginFactory, ExamplePlugin>
    {
        public override void SetValuesForISculiPluginFactoryBase()
        {
            Name = "Example plug-in";
            Identifier = "ExamplePlugin";
            Description = "Secured entities of the security options";
        }

        public override void SetValuesForISculiVersionable()
        {
            Version = "1.0";
        }

        protected override void CreateActions()
        {
        }

        public override void UpdateActions()
        {
        }
    }

    [ComVisible(true)]
    public class ExamplePlugin : SculiPluginBase, ISculiConfigurable
    {
        public ExamplePlugin() : base(ExamplePluginFactory.Singleton())
        {
        }

        protected override void SetValuesForISculiPlugin()
        {
        }

        protected override void SetValuesForISculiVersionable()
        {
        }

        protected override void CreateActions()
        {
            _actionsArray = new[]
            {
                new SculiExecutableAction
                {
                    // Defines a single action scoped to one plug-in; running it traces the
                    // plug-in's Name and Version joined by a space.
                    Action = new TSculiActionRec { Name = "TraceVersion", Caption = "Version", Hint = "Traces the plug-in version", Scope = TSculiActionScope.asSinglePlugin, Enabled = -1, Visible = -1 },
                    Executable = index => BootBase.Sculi.Tracer.Trace(this, TSculiTraceSeverity.etsInfo, Name + " " + Version)
                }
            };
        }

        public override void UpdateActions()
        {
        }

        /// <summary>
        /// The plug-in reports no settings, and SettingIndex returns -1 for every name, so values
        /// can be reached only by calling GetSettingValue with a field name of the security options
        /// class.
        /// </summary>
        public int SettingCount
        {
            get { return 0; }
        }

        public string SettingName(int index)
        {
            return string.Empty;
        }

        public int SettingIndex(string name)
        {
            return -1;
        }

        /// <summary>
        /// id names a list of SculiSecurityOptions; each entity is looked up in KnownSecuredEntities
        /// by its number, which counts from 1.
        /// </summary>
        public object GetSettingValue(object id)
        {
            // A null or non-string id becomes an empty name, because GetField rejects a null name
            // with an exception.
            var field = typeof(SculiSecurityOptions).GetField(id as string ?? string.Empty);
            if (field == null)
            {
                return null;
            }
            // The field is read as a static field and cast to SecuredEntities[]. Each value minus
            // 1 is an index into the known entities, so entity 3 maps to element 2. The
            // identifiers are joined with ", ", and an empty array gives an empty string.
            return string.Join(", ", ((SecuredEntities[])field.GetValue(null))
                .Select(e => KnownSecuredEntities.GetSculiKnownEntities[(int)e - 1].Identifier));
        }

        public void SetSettingValue(object id, object value)
        {
        }
    }
}
