// Stand-in for the Sculi host program (the COM server that BootBase.Sculi creates from CLSID
// B19D28A6-7696-406B-94AD-E721A0D7171C). Start: SculiHost <plug-in assembly> <Boot ProgId> [setting ids...] [-- files...]
// It hands itself to BootBase as COM activation would, creates the plug-in's Boot class, then for
// each registered factory creates its plug-in and prints its values, actions and setting values;
// for an offline factory it also prints the file filter and loads each file into its offline plug-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Welvalia.MCom.Internal;
using Welvalia.Sculi;
using Welvalia.Sculi.Framework;

namespace SculiHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SculiHost <plug-in assembly> <Boot ProgId> [setting ids...] [-- files for offline plug-ins...]");
                return 1;
            }
            string[] settingIds = args.Skip(2).TakeWhile(a => a != "--").ToArray();
            string[] files = args.SkipWhile(a => a != "--").Skip(1).ToArray();
            SculiHost host = Start(args[0], args[1]);
            foreach (ISculiPluginFactory factory in host.Factories)
            {
                Print(host, factory, settingIds);
                ISculiOfflinePluginFactory offline = factory as ISculiOfflinePluginFactory;
                if (offline != null)
                {
                    PrintOffline(host, offline, files);
                }
            }
            return 0;
        }

        /// <summary>
        /// Hands the host to BootBase (there is no COM activation under Mono) and creates the
        /// plug-in's Boot class, whose constructor registers its factories.
        /// </summary>
        public static SculiHost Start(string assemblyPath, string progId)
        {
            SculiHost host = new SculiHost();
            typeof(BootBase).GetField("_sculiSingleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, host);
            Type bootType = Assembly.LoadFrom(assemblyPath).GetTypes()
                .FirstOrDefault(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
            if (bootType == null)
            {
                throw new ArgumentException("No class with ProgId " + progId + " in " + assemblyPath);
            }
            Activator.CreateInstance(bootType);
            return host;
        }

        private static void Print(ISculi host, ISculiPluginFactory factory, string[] settingIds)
        {
            Console.WriteLine("Factory {0}: Name={1}, Description={2}, Icon={3}, Category={4}", factory.Identifier, factory.Name, factory.Description, factory.Icon, factory.Category);
            ISculiVersionable version = factory as ISculiVersionable;
            if (version != null)
            {
                Console.WriteLine("  Version={0}, ReleaseDate={1:yyyy-MM-dd}, Copyright={2}", version.Version, version.ReleaseDate, version.Copyright);
            }
            PrintActions("Factory", factory as ISculiActionsProvider);
            ISculiPlugin plugin = host.CreatePlugin(factory.Identifier);
            Console.WriteLine("Plugin {0}: Description={1}, Icon={2}, ConnectionState={3}", plugin.Name, plugin.Description, plugin.Icon, plugin.ConnectionState);
            PrintActions("Plugin", plugin as ISculiActionsProvider);
            ISculiConfigurable configurable = plugin as ISculiConfigurable;
            if (configurable != null)
            {
                foreach (string id in settingIds)
                {
                    Console.WriteLine("  Setting [{0}] = {1}", id, configurable.GetSettingValue(id));
                }
            }
        }

        private static void PrintOffline(ISculi host, ISculiOfflinePluginFactory factory, string[] files)
        {
            foreach (string ext in factory.GetFileExtensions().Split(';'))
            {
                Console.WriteLine("  File filter: {0} (*.{1})", factory.GetFileDescription(ext), ext);
            }
            ISculiOfflinePlugin plugin = (ISculiOfflinePlugin)factory.CreateOfflinePlugin(host);
            Console.WriteLine("Offline plugin {0}: NeedContext={1}", ((ISculiPlugin)plugin).Name, plugin.NeedContext);
            foreach (string file in files)
            {
                Console.WriteLine("  Load {0}: {1}", file, Load(plugin, file));
            }
        }

        /// <summary>
        /// Hands the offline plug-in's Load the file as a COM stream, as the host does when it opens a recorded file.
        /// </summary>
        public static bool Load(ISculiOfflinePlugin plugin, string path)
        {
            using (SculiStream stream = new SculiStream())
            {
                byte[] content = File.ReadAllBytes(path);
                stream.Write(content, 0, content.Length);
                stream.Position = 0;
                return plugin.Load(stream);
            }
        }

        /// <summary>
        /// Lists the provider's actions and executes each one, as a click on it in the host would.
        /// </summary>
        private static void PrintActions(string owner, ISculiActionsProvider provider)
        {
            if (provider == null)
            {
                return;
            }
            for (int i = 0; i < provider.ActionCount; i++)
            {
                TSculiActionRec action = provider.Action(i);
                Console.WriteLine("  {0} action {1}: {2} \"{3}\" ({4}), Scope={5}, Enabled={6}", owner, i, action.Name, action.Caption, action.Hint, action.Scope, action.Enabled != 0);
                provider.ExecuteAction(i);
            }
        }
    }
}
