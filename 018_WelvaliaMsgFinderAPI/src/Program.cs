/*
 * Starts the web host, reading an optional first argument that either prints the assembly's
 * informational version and exits, or chooses the listening port, which defaults to 5000.
 */
using System;
using System.Reflection;
using Welvalia.MsgFinder.API;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace Welvalia.MsgFinder.API
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var port = 5000;
            if (args.Length >= 1)
            {
                if (args[0] == "--version" || args[0] == "-v")
                {
                    Console.WriteLine(Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
                    return;
                }

                // A non-numeric argument leaves port2 at 0, and 0 is treated as "not given", so
                // the default port stays.
                int.TryParse(args[0], out var port2);
                if (port2 != 0)
                {
                    port = port2;
                }
            }
            BuildWebHost(port, args).Run();
        }

        /// <summary>
        /// The "+" host binds every interface over plain HTTP on the chosen port.
        /// </summary>
        public static IWebHost BuildWebHost(int port, string[] args) =>
            WebHost.CreateDefaultBuilder(args)
                .UseUrls($"http://+:{port}")
                .UseStartup<Startup>()
                .Build();
    }
}
