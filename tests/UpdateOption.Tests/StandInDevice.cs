using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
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
            Stop();
        }
    }

    [CollectionDefinition("UpdatePrireren")]
    public class UpdatePrirerenCollection : ICollectionFixture<StandInDevice>
    {
    }
}
