/*
 * Builds the example update packages once per test run by running the repository's
 * make-packages.sh with bash into a new temporary folder. It then exposes the paths of four of the
 * packages that script makes.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace UpdateOption.Tests
{
    /// <summary>
    /// The update packages of examples/UpdatePackages/make-packages.sh, made once in a temporary folder.
    /// </summary>
    public static class Packages
    {
        /// <summary>
        /// Climbs five levels up from the test output folder to reach the repository root.
        /// </summary>
        public static readonly string RepoRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        /// <summary>
        /// Lazy runs the script on the first use of any path property and hands the same folder to
        /// every later use.
        /// </summary>
        private static readonly Lazy<string> Folder = new Lazy<string>(() =>
        {
            string folder = Path.Combine(Path.GetTempPath(), "update-packages-" + Guid.NewGuid().ToString("N"));
            var make = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(RepoRoot, "examples/UpdatePackages/make-packages.sh") + "\" \"" + folder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading all output before waiting keeps the script from blocking on a full pipe; the
            // script's exit code is not checked.
            make.StandardOutput.ReadToEnd();
            make.WaitForExit();
            return folder;
        });

        public static string Valid => Path.Combine(Folder.Value, "UpdateL3x/system_update.deb");
        public static string Old => Path.Combine(Folder.Value, "UpdateL3/system_update_2.1.0.deb");
        public static string Release => Path.Combine(Folder.Value, "Update/fullupdate_IDX043.zip");
        public static string Firmware => Path.Combine(Folder.Value, "firmware/gsm_firmware.bin");
    }
}
