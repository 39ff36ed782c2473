// Example offline plug-in on the framework bases of Welvalia.Sculi (006 Framework/): the host opens
// a recorded file (*.rec) with it. LoadDelegated traces the text that Load copied from the host's stream.
using System.IO;
using System.Runtime.InteropServices;
using Welvalia.Sculi;
using Welvalia.Sculi.Framework;

namespace SculiPlugin
{
    [ComVisible(true)]
    public class ExampleOfflinePluginFactory : SculiOfflinePluginFactoryBase<ExampleOfflinePluginFactory, ExampleOfflinePlugin>
    {
        public ExampleOfflinePluginFactory() : base(new[] { new extensionDescription("rec", "Example recording") })
        {
        }

        public override void SetValuesForISculiPluginFactoryBase()
        {
            Name = "Example offline plug-in";
            Identifier = "ExampleOfflinePlugin";
            Description = "Traces the text of a recorded file";
        }

        public override void SetValuesForISculiVersionable()
        {
        }

        protected override void CreateActions()
        {
        }

        public override void UpdateActions()
        {
        }
    }

    [ComVisible(true)]
    public class ExampleOfflinePlugin : SculiOfflinePluginBase
    {
        public ExampleOfflinePlugin() : base(ExampleOfflinePluginFactory.Singleton())
        {
        }

        public override bool NeedContext
        {
            get { return false; }
        }

        /// <summary>
        /// Traces the text of the loaded file; an empty file can't be read as a recording.
        /// </summary>
        public override bool LoadDelegated()
        {
            string text = new StreamReader(OfflineBase.Stream).ReadToEnd();
            if (text.Length == 0)
            {
                return false;
            }
            Sculi.Tracer.Trace(this, TSculiTraceSeverity.etsInfo, "Read: " + text.TrimEnd());
            return true;
        }

        public override string GetTitle()
        {
            return Name;
        }

        protected override void SetValuesForISculiPlugin()
        {
        }

        protected override void SetValuesForISculiVersionable()
        {
        }

        protected override void CreateActions()
        {
        }

        public override void UpdateActions()
        {
        }
    }
}
