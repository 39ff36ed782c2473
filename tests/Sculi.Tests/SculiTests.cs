using System.IO;
using System.Linq;
using Welvalia.Sculi;
using Xunit;

// One class: BootBase holds the host in a static, so these run one after the other.
public class SculiPluginTests
{
    [Fact]
    public void ComputeCodePluginAnswersSettingValuesThroughTheHost()
    {
        var host = SculiHost.Program.Start(typeof(ComputeCodeExtension.Boot).Assembly.Location, "Sculi.Extensions.ComputeCodeExtension.Boot");
        ISculiPlugin plugin = host.CreatePlugin("CodeComputationPlugin");
        var configurable = (ISculiConfigurable)plugin;

        string code = (string)configurable.GetSettingValue("DPF-4711");
        Assert.NotEmpty(code);
        Assert.NotEqual(code, configurable.GetSettingValue("DPF-4712"));
        // A non-string id reaches the generator as null, like an empty one.
        Assert.Equal("", configurable.GetSettingValue(""));
        Assert.Equal("", configurable.GetSettingValue(42));
        // The factory hands back the plug-in the host already holds.
        Assert.Same(plugin, host.CreatePlugin("CodeComputationPlugin"));
    }

    [Fact]
    public void ExamplePluginOnFrameworkBasesRunsInTheHost()
    {
        var host = SculiHost.Program.Start(typeof(SculiPlugin.Boot).Assembly.Location, "Sculi.Examples.SculiPlugin.Boot");
        var plugin = (SculiPlugin.ExamplePlugin)host.CreatePlugin("ExamplePlugin");

        // Factory values: derived ones override the defaults, the rest keep them.
        Assert.Equal("Example plug-in", plugin.Name);
        Assert.Equal("DEVICE", plugin.Icon);
        Assert.Equal("1.0", plugin.Version);
        Assert.Same(host, plugin.Sculi);

        Assert.Equal(1, plugin.ActionCount);
        plugin.ExecuteAction(0);
        string traceFile = Path.GetTempFileName();
        Assert.True(host.Tracer.SaveToFile(traceFile));
        Assert.Contains("Example plug-in 1.0", File.ReadAllText(traceFile));
        File.Delete(traceFile);

        Assert.Equal("PMECodeGenFunction, PMECodeGenLitronicAccess", plugin.GetSettingValue("SculiSecurityOptionCodeGenLitronicAccessCodeGeneration"));
    }

    [Fact]
    public void ExampleOfflinePluginLoadsAFileTheHostOpens()
    {
        var host = SculiHost.Program.Start(typeof(SculiPlugin.Boot).Assembly.Location, "Sculi.Examples.SculiPlugin.Boot");
        var factory = host.Factories.OfType<ISculiOfflinePluginFactory>().Single();
        Assert.Equal("rec", factory.GetFileExtensions());
        var plugin = (ISculiOfflinePlugin)factory.CreateOfflinePlugin(host);

        // Longer than one 5-byte read of Load.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "Press7 speed 42.5");
        Assert.True(SculiHost.Program.Load(plugin, file));
        // An empty file can't be read.
        File.WriteAllText(file, "");
        Assert.False(SculiHost.Program.Load(plugin, file));
        Assert.True(host.Tracer.SaveToFile(file));
        Assert.Contains("Example offline plug-in: Read: Press7 speed 42.5", File.ReadAllText(file));
        File.Delete(file);
    }
}
