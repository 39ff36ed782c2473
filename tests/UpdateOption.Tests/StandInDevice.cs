using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UpdateOptionPrireren;
using UpdateOptionPrireren.CommonTools;
using Xunit;

namespace UpdateOption.Tests
{
    /// <summary>
    /// Starts stubs/PrirerenDevice (the stand-in device on 127.0.0.2, ports 22/23/21) with the given options and
    /// keeps the commands it logs; a start with other options replaces the running one.
    /// </summary>
    public sealed class StandInDevice : IDisposable
    {
        private static Process _process;
        private static string _options;
        public static readonly List<string> Log = new List<string>();

        /// <summary>The tool of the last device job (the firmware update).</summary>
        public static UpdatePrireren LastTool;
        public static string Root { get; private set; }

        public static void Start(string options)
        {
            if (_process != null && !_process.HasExited && _options == options)
                return;
            Stop();
            Root = Path.Combine(Path.GetTempPath(), "prireren-device-" + Guid.NewGuid().ToString("N"));
            string dll = Path.Combine(Packages.RepoRoot, "stubs/PrirerenDevice/bin/Debug/net10.0/PrirerenDevice.dll");
            _process = new Process { StartInfo = new ProcessStartInfo("dotnet", "\"" + dll + "\" --root \"" + Root + "\" " + options) { UseShellExecute = false, RedirectStandardOutput = true } };
            var started = new ManualResetEventSlim();
            _process.OutputDataReceived += (s, e) =>
            {
                lock (Log) Log.Add(e.Data ?? string.Empty);
                if (e.Data != null && e.Data.StartsWith("PrireRen stand-in"))
                    started.Set();
            };
            _process.Start();
            _process.BeginOutputReadLine();
            Assert.True(started.Wait(30000), "the stand-in device did not start");
            _options = options;
        }

        public static bool Logged(string text)
        {
            lock (Log) return Log.Exists(l => l.Contains(text));
        }

        public static void Stop()
        {
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
            _process = null;
        }

        public void Dispose()
        {
            // The firmware job leaves its FTP connection to its finalizer, whose disconnect hangs Mono's unloading of
            // the test domain (the run never ends): close it here.
            if (LastTool != null)
                ((IDisposable)typeof(UpdatePrireren).GetField("_fwUpdater", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LastTool)).Dispose();
            Stop();
        }
    }

    /// <summary>
    /// A device job that reboots the device. The stand-in can only go down where it may add a route (root with
    /// CAP_NET_ADMIN and iproute2) that stops the pings; elsewhere the tool would wait out its time-outs of 3 to 10
    /// minutes for each reboot, so the job is skipped there.
    /// </summary>
    public sealed class RebootFactAttribute : FactAttribute
    {
        private static readonly Lazy<bool> DeviceCanGoDown = new Lazy<bool>(() =>
        {
            Route("del"); // left by a device stopped while down
            return Route("add") && !CommunicationUtils.PingHost("127.0.0.2") & Route("del");
        });

        public RebootFactAttribute()
        {
            if (!DeviceCanGoDown.Value)
                Skip = "the stand-in device can't take 127.0.0.2 away here (needs root with CAP_NET_ADMIN and iproute2)";
        }

        private static bool Route(string verb)
        {
            try
            {
                using (var ip = Process.Start(new ProcessStartInfo("ip", "route " + verb + " unreachable 127.0.0.2/32 table local") { UseShellExecute = false, RedirectStandardError = true }))
                {
                    ip.StandardError.ReadToEnd();
                    ip.WaitForExit();
                    return ip.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [CollectionDefinition("UpdatePrireren")]
    public class UpdatePrirerenCollection : ICollectionFixture<StandInDevice>
    {
    }
}
